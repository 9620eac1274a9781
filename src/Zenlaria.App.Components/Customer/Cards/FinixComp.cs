using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Zenlaria.App.Components.Customer.Cards;

/// <summary>
/// Container the Finix card form is mounted in (by setFinixIframe); the token posted goes to Save
/// as JSON text.
/// </summary>
public class FinixComp : CardComponentBase<FinixComp>
{
    [Parameter] public EventCallback<string> Save { get; set; }

    [JSInvokable("Save")]
    public Task SaveAsync(string data) => Save.InvokeAsync(data);

    protected override void BuildRenderTree(RenderTreeBuilder builder) => RenderContainer(builder, "finix-iframe-container");
}
