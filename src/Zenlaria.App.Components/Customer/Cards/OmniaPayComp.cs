using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Zenlaria.App.Components.Customer.Cards;

/// <summary>
/// OmniaPay's hosted card form in an iframe; the posted result goes to Save as JSON text.
/// </summary>
public class OmniaPayComp : CardComponentBase<OmniaPayComp>
{
    [Parameter] public string IframeUrl { get; set; }

    [Parameter] public EventCallback<string> Save { get; set; }

    [JSInvokable("Save")]
    public Task SaveAsync(string data) => Save.InvokeAsync(data);

    protected override void BuildRenderTree(RenderTreeBuilder builder) => RenderFrame(builder, "omniapay-iframe", IframeUrl);
}
