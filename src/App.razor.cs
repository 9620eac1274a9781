/*
 * Root component of the app. On initialization it builds a stylesheet address from the API base
 * URL held in the injected session context. When rendering, it first emits a stylesheet link for
 * that address and then a Router. The Router renders each matched page inside MainLayout and moves
 * focus to the page's first h1 after navigation. When no route matches, it shows a "Not found"
 * title and message in the same layout.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Shared;

namespace Zenlaria.Lms.App.LoanApplication.UI
{
	public class App : ComponentBase
	{
		public string StyleUrl { get; set; }

		[Inject]
		SessionContext SessionContext { get; set; }

		// A ForceLanguage=English address is stored by Program.ApplyCulture, before the culture is
		// applied and this first renders.
		protected override void OnInitialized()
		{
			// ApiUrl is used as-is, with no trailing slash removed, and the fixed path is appended
			// to it to form the customer-portal stylesheet address.
			var baseUrl = SessionContext.RelatedProducts.ApiUrl;
			StyleUrl = $"{baseUrl}/api/customerportal/styles/head.css";
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The link element is emitted only while StyleUrl is non-empty, so the Router is the
			// only output when no address is set.
			if (!string.IsNullOrEmpty(StyleUrl))
			{
				builder.OpenElement(0, "link");
				builder.AddAttribute(1, "href", StyleUrl);
				builder.AddAttribute(2, "rel", "stylesheet");
				builder.CloseElement();
			}

			// Template used by the Router for a matched route. RouteView renders the page with
			// MainLayout as its default layout, and FocusOnNavigate then focuses the first element
			// matching the "h1" selector.
			RenderFragment<RouteData> found = routeData => content =>
			{
				content.OpenComponent<RouteView>(6);
				content.AddComponentParameter(7, "RouteData", routeData);
				content.AddComponentParameter(8, "DefaultLayout", typeof(MainLayout));
				content.CloseComponent();
				content.OpenComponent<FocusOnNavigate>(10);
				content.AddComponentParameter(11, "RouteData", routeData);
				content.AddComponentParameter(12, "Selector", "h1");
				content.CloseComponent();
			};

			// Template used by the Router for an unmatched address. It sets the page title and
			// wraps an alert paragraph in MainLayout through LayoutView.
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

			// The Router discovers routable components in App's own assembly. The sequence numbers
			// are fixed per call site so the renderer can diff successive renders correctly.
			builder.OpenComponent<Router>(3);
			builder.AddComponentParameter(4, "AppAssembly", typeof(App).Assembly);
			builder.AddAttribute(5, "Found", found);
			builder.AddAttribute(13, "NotFound", notFound);
			builder.CloseComponent();
		}
	}
}
