/*
 * Renders a labelled HTML number input for a field held as a non-negative whole number, together
 * with its validation message. It parses the typed text into uint?. Nothing is drawn when the
 * field configuration marks the field hidden.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input
{
    public class FormNumberInput : FormInputBase<ApplicationField, uint?>
    {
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
                builder.AddMarkupContent(7, "<i class=\"fas fa-asterisk text-danger required-asterik \"></i>");
            }
            builder.CloseElement();

            builder.OpenElement(8, "input");
            builder.AddAttribute(9, "type", "number");
            builder.AddAttribute(10, "class", InputCssClass);
            builder.AddAttribute(11, "id", Id);
            builder.AddAttribute(12, "disabled", IsDisabled);
            // The value shown and the value sent back both use the invariant culture, so the
            // browser's number text round-trips without local separators.
            builder.AddAttribute(13, "value", BindConverter.FormatValue(CurrentValueAsString, CultureInfo.InvariantCulture));
            builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, newValue => CurrentValueAsString = newValue, CurrentValueAsString, CultureInfo.InvariantCulture));
            // Marks value as updated by the onchange binder, so the renderer accounts for the
            // browser's own edits to the box when diffing.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenComponent<ValidationMessage<uint?>>(15);
            builder.AddComponentParameter(16, "For", ValidationFor);
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override bool TryParseValueFromString(string value, out uint? result, out string validationErrorMessage)
        {
            result = null;
            validationErrorMessage = null;
            // Parsing as uint rejects signs and fractions: 42 becomes 42, while -5, 4.5, empty
            // text and anything above 4294967295 fail. No message is set here for those failures.
            if (!uint.TryParse(value, out var number))
            {
                return false;
            }
            result = number;
            return true;
        }
    }
}
