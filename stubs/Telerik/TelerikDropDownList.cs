// Stand-in for Telerik UI for Blazor's TelerikDropDownList (with its settings tags) and TelerikRadioGroup:
// a <select> and radio inputs built from Data, reading TextField/ValueField by reflection.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikDropDownList<TItem, TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        /// <summary>
        /// With no TextField the item itself is shown, whereas Telerik falls back to a property
        /// named Text (and Value for ValueField).
        /// </summary>
        [Parameter] public string TextField { get; set; }
        [Parameter] public string ValueField { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            List<TItem> items = Data?.ToList() ?? new List<TItem>();
            int selected = items.FindIndex(item => Equals(Field(item, ValueField), Value));
            builder.AddContent(0, ChildContent);
            builder.OpenElement(1, "select");
            AddInputAttributes(builder, "k-dropdownlist");
            builder.AddAttribute(104, "value", selected.ToString());
            builder.AddAttribute(105, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                e => SetValueAsync((TValue)Field(items[int.Parse((string)e.Value)], ValueField))));
            if (selected < 0)
            {
                builder.OpenElement(106, "option");
                builder.AddAttribute(107, "value", "-1");
                builder.CloseElement();
            }
            for (int i = 0; i < items.Count; i++)
            {
                builder.OpenElement(108, "option");
                builder.AddAttribute(109, "value", i.ToString());
                builder.AddContent(110, Field(items[i], TextField)?.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>Popup options of the list; a native select has no popup to size, so these only hold the values.</summary>
    public class DropDownListSettings : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class DropDownListPopupSettings : ComponentBase
    {
        [Parameter] public string Height { get; set; }
    }

    public class TelerikRadioGroup<TItem, TValue> : TelerikInputBase<TValue>
    {
        private readonly string name = "radio-" + Guid.NewGuid().ToString("N");

        [Parameter] public IEnumerable<TItem> Data { get; set; }
        /// <summary>
        /// As in the dropdown, an unset TextField or ValueField uses the whole item here, not
        /// Telerik's default Text and Value properties.
        /// </summary>
        [Parameter] public string TextField { get; set; }
        [Parameter] public string ValueField { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "ul");
            AddInputAttributes(builder, "k-radio-list");
            builder.AddAttribute(104, "style", "list-style:none;padding:0");
            foreach (TItem item in Data ?? Enumerable.Empty<TItem>())
            {
                TValue value = (TValue)Field(item, ValueField);
                builder.OpenElement(105, "li");
                builder.OpenElement(106, "label");
                builder.OpenElement(107, "input");
                builder.AddAttribute(108, "type", "radio");
                builder.AddAttribute(109, "name", name);
                builder.AddAttribute(110, "checked", Equals(value, Value));
                builder.AddAttribute(111, "disabled", !Enabled);
                builder.AddAttribute(112, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SetValueAsync(value)));
                builder.CloseElement();
                builder.AddContent(113, " ");
                builder.AddContent(114, Field(item, TextField)?.ToString());
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
