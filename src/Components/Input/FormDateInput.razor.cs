/*
 * Renders a date field as a labelled Telerik date picker with a required marker and a validation
 * message. It also converts between DateTime? values and MM/dd/yyyy text, giving a specific
 * message when the text is malformed. Nothing is drawn when the field configuration marks the
 * field hidden. Dates picked in the calendar go straight to CurrentValue. The string conversion
 * pair serves text that reaches the component through the base class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Globalization;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input
{
    public class FormDateInput : FormInputBase<ApplicationField, DateTime?>
    {
        /// <summary>
        /// Lower bound for the picker; when null, the picker is given DateTime.MinValue instead.
        /// </summary>
        [Parameter]
        public DateTime? Min { get; set; }

        /// <summary>
        /// Display format passed to the picker; null or blank falls back to MM/dd/yyyy. The text
        /// conversions below always use MM/dd/yyyy, whatever this value is.
        /// </summary>
        [Parameter]
        public string Format { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!FieldConfiguration.IsVisible)
            {
                return;
            }

            // The comparison ignores case, so MM/yyyy and mm/YYYY both switch to month picking;
            // any other format, blank included, keeps day picking.
            var isMonthFormat = !string.IsNullOrWhiteSpace(Format) && Format.ToLower() == "mm/yyyy";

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

            builder.OpenComponent<TelerikDatePicker<DateTime?>>(8);
            builder.AddComponentParameter(9, "Id", Id);
            builder.AddComponentParameter(10, "Class", "form-date-input " + InputCssClass);
            builder.AddComponentParameter(11, "Format", !string.IsNullOrWhiteSpace(Format) ? Format : "MM/dd/yyyy");
            // Both bounds are always passed, so without Min the range runs from DateTime.MinValue
            // to DateTime.MaxValue.
            builder.AddComponentParameter(12, "Min", Min ?? DateTime.MinValue);
            builder.AddComponentParameter(13, "Max", DateTime.MaxValue);
            builder.AddComponentParameter(14, "Enabled", !IsDisabled);
            // Year as the bottom view stops the calendar at month cells, so a month-only format
            // never drills down to days.
            builder.AddComponentParameter(15, "BottomView", isMonthFormat ? CalendarView.Year : CalendarView.Month);
            builder.AddComponentParameter(16, "Value", CurrentValue);
            // Picked dates are assigned to CurrentValue directly, so they skip
            // TryParseValueFromString and its error messages.
            builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, newValue => CurrentValue = newValue));
            builder.AddComponentParameter(18, "ValueExpression", (Expression<Func<DateTime?>>)(() => CurrentValue));
            // Sets the placeholder text for the year, month and day segments of the picker's
            // input.
            builder.AddComponentParameter(19, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<DatePickerFormatPlaceholder>(20);
                childBuilder.AddComponentParameter(21, "Year", "YYYY");
                childBuilder.AddComponentParameter(22, "Month", "MM");
                childBuilder.AddComponentParameter(23, "Day", "DD");
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<DateTime?>>(24);
            builder.AddComponentParameter(25, "For", ValidationFor);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Null maps to null; the fixed MM/dd/yyyy pattern is used regardless of Format, so a March
        /// value always shows its month as 03.
        /// </summary>
        protected override string FormatValueAsString(DateTime? value)
        {
            return value.HasValue
                ? value.Value.ToString("MM/dd/yyyy")
                : null;
        }

        protected override bool TryParseValueFromString(string value, out DateTime? result, out string validationErrorMessage)
        {
            result = default;
            validationErrorMessage = null;
            // Only the exact pattern succeeds. On failure the text is inspected piece by piece
            // just to pick a more precise message, and result stays default.
            if (!DateTime.TryParseExact(value, "MM/dd/yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
            {
                var mmddyyyy = value.Split('/');
                if (mmddyyyy.Length != 3)
                {
                    validationErrorMessage = "Invalid date";
                    return false;
                }

                // Each part becomes null unless it is a non-negative whole number, so 'ab' or '-1'
                // both become null.
                var values = mmddyyyy.Select(x => uint.TryParse(x, out var result) ? result : (uint?)null).ToArray();

                // Checks run month, then day, then year, so the first bad part wins: 13/32/99
                // reports Invalid month.
                if (values[0] is null or 0 or > 12)
                {
                    validationErrorMessage = "Invalid month";
                    return false;
                }
                if (values[1] is null or 0 or > 31)
                {
                    validationErrorMessage = "Invalid day";
                    return false;
                }

                if (values[2] is null or < 1000)
                {
                    validationErrorMessage = "Invalid year";
                    return false;
                }
                // Every part passed its range check but the whole still failed. For example, month
                // 02 with day 30 and a four-digit year clears each check, yet no February has a
                // 30th.
                validationErrorMessage = "Invalid date";
                return false;
            }
            result = date;
            return true;
        }
    }
}
