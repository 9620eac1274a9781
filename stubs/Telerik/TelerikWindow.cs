// Stand-in for Telerik UI for Blazor's TelerikWindow and WindowAction: a box (over an overlay when Modal)
// showing WindowTitle, WindowActions and WindowContent while Visible.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikWindow : ComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public bool Modal { get; set; }
        [Parameter] public bool CloseOnOverlayClick { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment WindowTitle { get; set; }
        [Parameter] public RenderFragment WindowActions { get; set; }
        [Parameter] public RenderFragment WindowContent { get; set; }

        internal async Task CloseAsync()
        {
            Visible = false;
            await VisibleChanged.InvokeAsync(false);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            ModalBox.Open(builder, 0, $"k-window {Class}", Modal,
                Modal && CloseOnOverlayClick ? EventCallback.Factory.Create(this, CloseAsync) : null);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "k-window-titlebar");
            builder.AddAttribute(12, "style", "display:flex;justify-content:space-between;align-items:center");
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "k-window-title");
            builder.AddContent(15, WindowTitle);
            builder.CloseElement();
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "k-window-actions");
            builder.OpenComponent<CascadingValue<TelerikWindow>>(18);
            builder.AddComponentParameter(19, "Value", this);
            builder.AddComponentParameter(20, "IsFixed", true);
            builder.AddComponentParameter(21, "ChildContent", WindowActions);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "k-window-content");
            builder.AddContent(24, WindowContent);
            builder.CloseElement();
            ModalBox.Close(builder);
        }
    }

    /// <summary>A title-bar button; "Close" hides the window.</summary>
    public class WindowAction : ComponentBase
    {
        [CascadingParameter] private TelerikWindow Window { get; set; }
        [Parameter] public string Name { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only Close renders a button here; Telerik's window also renders Minimize and
            // Maximize actions.
            if (Name != "Close") return;
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "k-button");
            builder.AddAttribute(3, "aria-label", "Close");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, () => Window.CloseAsync()));
            builder.AddContent(5, "×");
            builder.CloseElement();
        }
    }
}
