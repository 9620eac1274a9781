// Stand-in for Telerik UI for Blazor's TelerikCheckBox, TelerikSwitch and TelerikSlider: checkbox and range inputs.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikCheckBox<TValue> : TelerikInputBase<TValue>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddInputAttributes(builder, "k-checkbox");
            builder.AddAttribute(104, "type", "checkbox");
            builder.AddAttribute(105, "checked", Value is true);
            builder.AddAttribute(106, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync(ConvertTo(e.Value is true))));
            builder.CloseElement();
        }
    }

    public class TelerikSwitch<TValue> : TelerikInputBase<TValue>
    {
        /// <summary>
        /// Unset labels render nothing here; Telerik's switch shows default on and off labels.
        /// </summary>
        [Parameter] public string OnLabel { get; set; }
        [Parameter] public string OffLabel { get; set; }
        [Parameter] public EventCallback<object> OnChange { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            AddInputAttributes(builder, "k-switch");
            builder.OpenElement(104, "input");
            builder.AddAttribute(105, "type", "checkbox");
            builder.AddAttribute(106, "role", "switch");
            builder.AddAttribute(107, "checked", Value is true);
            builder.AddAttribute(108, "disabled", !Enabled);
            builder.AddAttribute(109, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputChanged));
            builder.CloseElement();
            builder.OpenElement(110, "span");
            builder.AddAttribute(111, "class", "k-switch-label");
            builder.AddContent(112, Value is true ? OnLabel : OffLabel);
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task OnInputChanged(ChangeEventArgs e)
        {
            TValue value = ConvertTo(e.Value is true);
            await SetValueAsync(value);
            await OnChange.InvokeAsync(value);
        }
    }

    public class TelerikSlider<TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public TValue Min { get; set; }
        [Parameter] public TValue Max { get; set; }
        [Parameter] public TValue SmallStep { get; set; }
        [Parameter] public SliderTickPosition TickPosition { get; set; }
        [Parameter] public int Decimals { get; set; }
        [Parameter] public string Width { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddInputAttributes(builder, "k-slider");
            builder.AddAttribute(104, "type", "range");
            builder.AddAttribute(105, "style", Width == null ? null : $"width:{Width}");
            builder.AddAttribute(106, "min", Text(Min));
            builder.AddAttribute(107, "max", Text(Max));
            builder.AddAttribute(108, "step", Text(SmallStep));
            builder.AddAttribute(109, "value", Text(Value));
            builder.AddAttribute(110, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                e => SetValueAsync(ConvertTo(Math.Round(decimal.Parse((string)e.Value, CultureInfo.InvariantCulture), Decimals)))));
            builder.CloseElement();
        }

        private static string Text(TValue value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
