/*
 * Layout that wraps every routed page in a div containing a TelerikRootComponent, with the app
 * header, a client-logo image and the page Body inside it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Components;

namespace Zenlaria.Lms.App.LoanApplication.UI.Shared
{
    public class MainLayout : LayoutComponentBase
    {
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.OpenComponent<TelerikRootComponent>(2);
			// The image has a class but no source, and the routed page's Body is rendered after
			// it.
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenComponent<AppHeader>(4);
				content.CloseComponent();
				content.AddMarkupContent(5, "<img class=\"client-logo\">");
				content.AddContent(6, Body);
			}));
			builder.CloseComponent();
			builder.CloseElement();
		}
    }
}
