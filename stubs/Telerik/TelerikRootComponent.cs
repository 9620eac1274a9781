// Stand-in for Telerik UI for Blazor's TelerikRootComponent and DialogFactory: renders its content,
// cascades the DialogFactory, and shows each alert as a modal with an OK button.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace Telerik.Blazor
{
    public class DialogFactory
    {
        internal readonly List<(string Text, string Title, TaskCompletionSource Done)> Open = new();
        internal Action Changed;

        public Task AlertAsync(string text, string title = null)
        {
            var done = new TaskCompletionSource();
            Open.Add((text, title, done));
            Changed?.Invoke();
            return done.Task;
        }

        internal void Close()
        {
            var dialog = Open[0];
            Open.RemoveAt(0);
            Changed?.Invoke();
            dialog.Done.SetResult();
        }
    }
}

namespace Telerik.Blazor.Components
{
    public class TelerikRootComponent : ComponentBase
    {
        private readonly DialogFactory dialogs = new();

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void OnInitialized() => dialogs.Changed = () => InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "telerik-root");
            builder.OpenComponent<CascadingValue<DialogFactory>>(2);
            builder.AddComponentParameter(3, "Value", dialogs);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", ChildContent);
            builder.CloseComponent();
            if (dialogs.Open.Count > 0)
            {
                var (text, title, _) = dialogs.Open[0];
                ModalBox.Open(builder, 6, "k-dialog");
                if (title != null)
                {
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "k-dialog-titlebar");
                    builder.AddContent(22, title);
                    builder.CloseElement();
                }
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "k-dialog-content");
                builder.AddContent(25, text);
                builder.CloseElement();
                builder.OpenElement(26, "button");
                builder.AddAttribute(27, "type", "button");
                builder.AddAttribute(28, "class", "k-button btn btn-primary");
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create(this, dialogs.Close));
                builder.AddContent(30, "OK");
                builder.CloseElement();
                ModalBox.Close(builder);
            }
            builder.CloseElement();
        }
    }

    /// <summary>Overlay and centered box shared by the window and the alert dialog.</summary>
    internal static class ModalBox
    {
        public static void Open(RenderTreeBuilder builder, int seq, string cssClass, bool overlay = true, object overlayClick = null)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, "class", overlay ? "k-overlay" : null);
            builder.AddAttribute(seq + 2, "style", "position:fixed;inset:0;z-index:10000;display:flex;align-items:center;justify-content:center;"
                + (overlay ? "background:rgba(0,0,0,.5)" : "pointer-events:none"));
            builder.AddAttribute(seq + 3, "onclick", overlayClick);
            builder.OpenElement(seq + 4, "div");
            builder.AddAttribute(seq + 5, "class", cssClass);
            builder.AddAttribute(seq + 6, "role", "dialog");
            builder.AddAttribute(seq + 7, "style", "background:#fff;padding:1rem;border-radius:4px;max-width:95vw;max-height:95vh;overflow:auto;pointer-events:auto");
            builder.AddEventStopPropagationAttribute(seq + 8, "onclick", true);
        }

        public static void Close(RenderTreeBuilder builder)
        {
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
