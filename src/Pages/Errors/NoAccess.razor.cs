/*
 * Routed page that renders a fixed container with a not-authorized message; it has no state and no
 * injected services.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors;

[Route("/errors/no-access")]
public class NoAccess : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"container\"><p>Not authorized</p></div>");
    }
}
