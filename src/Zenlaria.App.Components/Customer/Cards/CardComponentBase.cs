using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Zenlaria.App.Components.Customer.Cards;

/// <summary>
/// Base of the hosted card forms: after the first render it hands the page scripts a reference to
/// the component (window.setCardComponent), through which they return what the processor posts.
/// </summary>
public abstract class CardComponentBase<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicMethods)] TSelf> : ComponentBase, IDisposable
    where TSelf : CardComponentBase<TSelf>
{
    [Inject] private IJSRuntime Js { get; set; }

    private DotNetObjectReference<TSelf> reference;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reference = DotNetObjectReference.Create((TSelf)this);
            await Js.InvokeVoidAsync("setCardComponent", reference);
            await OnRegisteredAsync();
        }
    }

    /// <summary>
    /// Runs once the scripts hold the reference.
    /// </summary>
    protected virtual Task OnRegisteredAsync() => Task.CompletedTask;

    protected static void RenderFrame(RenderTreeBuilder builder, string id, string src)
    {
        builder.OpenElement(0, "iframe");
        builder.AddAttribute(1, "id", id);
        builder.AddAttribute(2, "src", src);
        builder.AddAttribute(3, "style", "width: 100%; height: 32rem; border: 0;");
        builder.CloseElement();
    }

    protected static void RenderContainer(RenderTreeBuilder builder, string id)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "id", id);
        builder.CloseElement();
    }

    public void Dispose() => reference?.Dispose();
}
