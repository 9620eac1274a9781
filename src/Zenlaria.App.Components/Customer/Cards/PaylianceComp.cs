using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Zenlaria.App.Components.Customer.Cards;

/// <summary>
/// Container the Payliance form is mounted in: Open runs once it is rendered (the page then calls
/// configurePaylianceIframe); the posted card goes to Save as JSON text, a cancel to Close.
/// </summary>
public class PaylianceComp : CardComponentBase<PaylianceComp>
{
    [Parameter] public EventCallback Open { get; set; }

    [Parameter] public EventCallback Close { get; set; }

    [Parameter] public EventCallback<string> Save { get; set; }

    protected override Task OnRegisteredAsync() => Open.InvokeAsync();

    [JSInvokable("Save")]
    public Task SaveAsync(string data) => Save.InvokeAsync(data);

    [JSInvokable("Close")]
    public Task CloseAsync() => Close.InvokeAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder) => RenderContainer(builder, "payliance-iframe-container");
}
