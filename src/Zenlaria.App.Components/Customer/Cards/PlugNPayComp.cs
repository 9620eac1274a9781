using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Zenlaria.App.Components.Customer.Cards;

/// <summary>
/// Container the PlugNPay form is mounted in; Open runs once it is rendered (the page then calls
/// loadPlugNPayIframe). PlugNPay returns by redirecting to the page's response URL.
/// </summary>
public class PlugNPayComp : ComponentBase
{
    [Parameter] public EventCallback Open { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await Open.InvokeAsync();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "plugnpay-iframe-container");
        builder.CloseElement();
    }
}
