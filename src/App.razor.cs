#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Shared;

namespace Zenlaria.Lms.App.LoanApplication.UI
{
	/// <summary>
	/// Root component built in code; it emits the lender stylesheet link, then the router that lays
	/// out every page inside MainLayout.
	/// </summary>
	public class App : ComponentBase
	{
		public string StyleUrl { get; set; }

		[Inject]
		NavigationManager NavigationManager { get; set; }
		[Inject]
		SessionContext SessionContext { get; set; }
		[Inject]
		AppJavascript AppJavascript { get; set; }

		protected override async Task OnInitializedAsync()
		{
			// A plain substring test, so the flag is honored anywhere in the URI, query or path,
			// and is case-sensitive.
			if (NavigationManager.Uri.Contains("ForceLanguage=English"))
			{
				// Culture is set before the force-language flag, both through JavaScript interop.
				await AppJavascript.SetCulture("en-US");
				await AppJavascript.SetForceLanguage("English");
			}

			// The stylesheet is always served from the related API host, e.g. an ApiUrl ending
			// without a slash gives ".../api/customerportal/styles/head.css".
			var baseUrl = SessionContext.RelatedProducts.ApiUrl;
			StyleUrl = $"{baseUrl}/api/customerportal/styles/head.css";
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// While StyleUrl is still unset during the first render, no link is emitted; it
			// appears once initialization completes.
			if (!string.IsNullOrEmpty(StyleUrl))
			{
				builder.OpenElement(0, "link");
				builder.AddAttribute(1, "href", StyleUrl);
				builder.AddAttribute(2, "rel", "stylesheet");
				builder.CloseElement();
			}

			// Sequence numbers continue the outer builder's numbering so each frame keeps a stable
			// position across renders.
			RenderFragment<RouteData> found = routeData => content =>
			{
				content.OpenComponent<RouteView>(6);
				content.AddComponentParameter(7, "RouteData", routeData);
				content.AddComponentParameter(8, "DefaultLayout", typeof(MainLayout));
				content.CloseComponent();
				// Moves focus to the page's first h1 after each navigation.
				content.OpenComponent<FocusOnNavigate>(10);
				content.AddComponentParameter(11, "RouteData", routeData);
				content.AddComponentParameter(12, "Selector", "h1");
				content.CloseComponent();
			};

			RenderFragment notFound = content =>
			{
				content.OpenComponent<PageTitle>(14);
				content.AddAttribute(15, "ChildContent", (RenderFragment)(title => title.AddContent(16, "Not found")));
				content.CloseComponent();
				content.OpenComponent<LayoutView>(18);
				content.AddComponentParameter(19, "Layout", typeof(MainLayout));
				content.AddAttribute(20, "ChildContent", (RenderFragment)(body =>
					body.AddMarkupContent(21, "<p role=\"alert\">Sorry, there's nothing at this address.</p>")));
				content.CloseComponent();
			};

			builder.OpenComponent<Router>(3);
			builder.AddComponentParameter(4, "AppAssembly", typeof(App).Assembly);
			builder.AddAttribute(5, "Found", found);
			builder.AddAttribute(13, "NotFound", notFound);
			builder.CloseComponent();
		}
	}
}
