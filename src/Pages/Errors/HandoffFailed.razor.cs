/*
 * Routed page that renders a fixed container with a handoff failure message; it has no state and
 * no injected services.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors;

[Route("/errors/handoff_failed")]
public class HandoffFailed : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"container\"><p>Handoff failed</p></div>");
    }
}
