/*
 * Renders a labelled set of radio buttons, one per option in the field configuration, and maps the
 * chosen option's string value back to TValue. An injected option handler supplies each option's
 * value string, display text, parsing and lookup, so the component works for any option type. A
 * selection flows from the radio's change event into CurrentValueAsString, which is parsed by
 * TryParseValueFromString. It then goes out to the parent through SelectedValueChanged. Checked
 * state is recomputed on every render by comparing option values with the current string.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;


namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input
{
    public class FormRadioGroup<TOption, TValue> : FormInputBase<ApplicationOptionField<TOption>, TValue>
    {
        /// <summary>
        /// Resolved from dependency injection for the exact TOption and TValue pair, so a handler
        /// must be registered for each pair this component is used with.
        /// </summary>
        [Inject]
        public IOptionFieldHandler<TOption, TValue> FieldHandler { get; set; }

        [Parameter]
        public bool HorizontalLayout { get; set; }

        /// <summary>
        /// Raised with the raw string value after every radio change, whether or not that value
        /// parsed.
        /// </summary>
        [Parameter]
        public EventCallback<string> SelectedValueChanged { get; set; }
        
        /// <summary>
        /// Adds the edit context's validity class for this field; with no edit context only
        /// form-select remains.
        /// </summary>
        public override string InputCssClass => $"form-select {EditContext?.FieldCssClass(FieldIdentifier) ?? string.Empty}";
        /// <summary>
        /// Joins the name of the configured field type enum value with the option's value string.
        /// </summary>
        private string GetItemName(TOption item) => $"{System.Enum.GetName(FieldConfiguration.FieldType)}_{FieldHandler.GetValue(item)}";

        /// <summary>
        /// Prefixing with the component Id keeps option ids, and the labels that target them,
        /// distinct between groups.
        /// </summary>
        private string GetItemId(TOption item) => $"{Id}_{FieldHandler.GetValue(item)}";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!FieldConfiguration.IsVisible)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", ContainerCssClass);

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", Id);
            builder.AddAttribute(4, "class", LabelCssClass);
            builder.OpenElement(5, "span");
            builder.AddContent(6, LabelText);
            builder.CloseElement();
            if (FieldConfiguration.IsRequired)
            {
                builder.AddMarkupContent(7, "<i class=\"fas fa-asterisk text-danger required-asterik\"></i>");
            }
            builder.CloseElement();

            foreach (var item in FieldConfiguration.Items)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "form-check " + (HorizontalLayout ? "form-check-inline ms-4" : string.Empty));

                builder.OpenElement(10, "input");
                builder.AddAttribute(11, "class", "form-check-input");
                builder.AddAttribute(12, "type", "radio");
                builder.AddAttribute(13, "id", GetItemId(item));
                builder.AddAttribute(14, "name", GetItemName(item));
                // The as cast turns a non-string event value into null before it reaches
                // OnChanged.
                builder.AddAttribute(15, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => OnChanged(item, args.Value as string)));
                builder.AddAttribute(16, "checked", IsChecked(item));
                builder.AddAttribute(17, "value", FieldHandler.GetValue(item));
                builder.CloseElement();

                builder.OpenElement(18, "label");
                builder.AddAttribute(19, "class", "form-check-label");
                builder.AddAttribute(20, "for", GetItemId(item));
                builder.AddContent(21, FieldHandler.GetDisplay(item));
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.OpenComponent<ValidationMessage<TValue>>(22);
            builder.AddComponentParameter(23, "For", ValidationFor);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private async Task OnChanged(TOption item, string value)
        {
            // Assigned before the callback, so the bound value is handled before the parent hears
            // of the change.
            CurrentValueAsString = value;
            await SelectedValueChanged.InvokeAsync(value);
        }

        /// <summary>
        /// Plain string equality, so an option is checked only when its value text exactly matches
        /// CurrentValueAsString.
        /// </summary>
        private bool IsChecked(TOption item) => FieldHandler.GetValue(item) == CurrentValueAsString;

        protected override bool TryParseValueFromString(string value, out TValue result, out string validationErrorMessage)
        {
            result = default;
            validationErrorMessage = null;

            // Two gates apply: the text must parse to TValue, and the parsed value must match one
            // of the configured Items. A value that parses but is not offered is rejected.
            if (!FieldHandler.Parse(value, out var _value))
            {
                return false;
            }

            if (!FieldHandler.GetOption(_value, FieldConfiguration.Items, out var _))
            {
                return false;
            }

            result = _value;
            return true;
        }
    }
}
