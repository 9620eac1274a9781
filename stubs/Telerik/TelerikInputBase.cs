// Stand-in for Telerik UI for Blazor's input base: the Value/ValueChanged/ValueExpression binding its inputs share.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public abstract class TelerikInputBase<TValue> : ComponentBase
    {
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }
        [CascadingParameter] private EditContext EditContext { get; set; }

        protected async Task SetValueAsync(TValue value)
        {
            Value = value;
            // The EditContext is not notified, so field validation does not rerun on change as it
            // does with Telerik inputs.
            await ValueChanged.InvokeAsync(value);
        }

        protected void AddInputAttributes(RenderTreeBuilder builder, string cssClass)
        {
            string fieldClass = ValueExpression != null ? EditContext?.FieldCssClass(ValueExpression) : null;
            builder.AddMultipleAttributes(100, AdditionalAttributes);
            builder.AddAttribute(101, "id", Id);
            builder.AddAttribute(102, "class", string.Join(" ", new[] { cssClass, Class, fieldClass }.Where(c => !string.IsNullOrEmpty(c))));
            builder.AddAttribute(103, "disabled", !Enabled);
        }

        protected static TValue ConvertTo(object value)
        {
            if (value == null) return default;
            Type type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            return (TValue)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        protected static object Field(object item, string field)
            => field == null ? item : item?.GetType().GetProperty(field)?.GetValue(item);
    }
}
