// Stand-in for Telerik UI for Blazor's TelerikTextBox and TelerikNumericTextBox: plain <input> elements.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikTextBox : TelerikInputBase<string>
    {
        [Parameter] public bool Password { get; set; }
        [Parameter] public EventCallback OnBlur { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddInputAttributes(builder, "k-textbox");
            builder.AddAttribute(104, "type", Password ? "password" : "text");
            builder.AddAttribute(105, "value", Value);
            builder.AddAttribute(106, "oninput", EventCallback.Factory.CreateBinder<string>(this, SetValueAsync, Value));
            builder.AddAttribute(107, "onblur", OnBlur);
            builder.CloseElement();
        }
    }

    /// <summary>Number box: on change the value is rounded to Decimals and kept within Min/Max.
    /// Without Arrows it is a text box showing the value in Format.</summary>
    public class TelerikNumericTextBox<TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public TValue Min { get; set; }
        [Parameter] public TValue Max { get; set; }
        [Parameter] public TValue Step { get; set; }
        [Parameter] public int Decimals { get; set; } = 2;
        [Parameter] public string Format { get; set; }
        [Parameter] public bool Arrows { get; set; } = true;
        [Parameter] public EventCallback<object> OnChange { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            decimal? value = Number(Value);
            builder.OpenElement(0, "input");
            AddInputAttributes(builder, "k-numerictextbox");
            builder.AddAttribute(104, "type", Arrows ? "number" : "text");
            builder.AddAttribute(105, "inputmode", "decimal");
            if (Arrows)
            {
                builder.AddAttribute(106, "min", Limit(Min)?.ToString(CultureInfo.InvariantCulture));
                builder.AddAttribute(107, "max", Limit(Max)?.ToString(CultureInfo.InvariantCulture));
                builder.AddAttribute(108, "step", Limit(Step)?.ToString(CultureInfo.InvariantCulture) ?? "any");
            }
            builder.AddAttribute(109, "value", Arrows
                ? value?.ToString("F" + Decimals, CultureInfo.InvariantCulture) : value?.ToString(string.IsNullOrEmpty(Format) ? "F" + Decimals : Format));
            // Value and OnChange update together only on the input's change event here; Telerik's
            // numeric box raises ValueChanged while typing and OnChange on blur or Enter.
            builder.AddAttribute(110, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputChanged));
            builder.CloseElement();
        }

        private async Task OnInputChanged(ChangeEventArgs e)
        {
            CultureInfo culture = Arrows ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
            TValue value = Nullable.GetUnderlyingType(typeof(TValue)) != null ? default : Value;
            if (decimal.TryParse(e.Value as string, NumberStyles.Any, culture, out decimal number))
            {
                number = Math.Round(number, Decimals);
                number = Math.Min(Math.Max(number, Limit(Min) ?? number), Limit(Max) ?? number);
                value = ConvertTo(number);
            }
            await SetValueAsync(value);
            await OnChange.InvokeAsync(value);
            StateHasChanged();
        }

        private static decimal? Number(TValue value) => value == null ? null : Convert.ToDecimal(value, CultureInfo.InvariantCulture);

        // An unset Min/Max (the type's default) sets no limit.
        private static decimal? Limit(TValue value) => EqualityComparer<TValue>.Default.Equals(value, default) ? null : Number(value);
    }
}
