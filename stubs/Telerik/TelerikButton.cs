// Stand-in for Telerik UI for Blazor's TelerikButton: a plain <button> raising OnClick.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Telerik.Blazor.Components
{
    public class TelerikButton : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public ButtonType ButtonType { get; set; } = ButtonType.Submit;
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddAttribute(2, "type", ButtonType == ButtonType.Submit ? "submit" : "button");
            builder.AddAttribute(3, "class", ButtonType == ButtonType.Link ? $"k-button k-button-link {Class}" : $"k-button {Class}");
            builder.AddAttribute(4, "disabled", !Enabled);
            builder.AddAttribute(5, "onclick", OnClick);
            builder.AddContent(6, ChildContent);
            builder.CloseElement();
        }
    }
}
