using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Zenlaria.Shared.Api.Models.CardProcessing.Repay;

namespace Zenlaria.App.Components.Customer.Cards;

/// <summary>
/// Repay's hosted checkout form in an iframe; the posted payment result goes to SaveCard.
/// </summary>
public class RepayComp : CardComponentBase<RepayComp>
{
    [Parameter] public string IframeUrl { get; set; }

    [Parameter] public EventCallback<RepayData> SaveCard { get; set; }

    [JSInvokable]
    public Task Save(string data) => SaveCard.InvokeAsync(JsonConvert.DeserializeObject<RepayData>(data));

    protected override void BuildRenderTree(RenderTreeBuilder builder) => RenderFrame(builder, "repay-iframe", IframeUrl);
}
