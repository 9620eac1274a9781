using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Zenlaria.Shared.Api.Models.CardProcessing.Tunl;

namespace Zenlaria.App.Components.Customer.Cards;

/// <summary>
/// Container the Tunl form is mounted in (by setTunlVariables), once the iframe response is
/// there; the posted result goes to Save as JSON text.
/// </summary>
public class TunlComp : CardComponentBase<TunlComp>
{
    [Parameter] public TunlIframeUrlResponse Response { get; set; }

    [Parameter] public EventCallback<string> Save { get; set; }

    [Parameter] public string PreferredProcessor { get; set; }

    [JSInvokable("Save")]
    public Task SaveAsync(string data) => Save.InvokeAsync(data);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Response == null)
        {
            return;
        }
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "tunl-iframe-container");
        builder.AddAttribute(2, "data-processor", PreferredProcessor);
        builder.CloseElement();
    }
}
