// Stand-in for Telerik UI for Blazor's TelerikDatePicker and DatePickerFormatPlaceholder: an <input type=date>
// (type=month for the "MM/yyyy" format).
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikDatePicker<TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public string Format { get; set; }
        [Parameter] public DateTime Min { get; set; } = new DateTime(1900, 1, 1);
        [Parameter] public DateTime Max { get; set; } = new DateTime(2099, 12, 31);
        [Parameter] public CalendarView BottomView { get; set; } = CalendarView.Month;
        [Parameter] public RenderFragment ChildContent { get; set; }

        private string InputFormat => Format == "MM/yyyy" ? "yyyy-MM" : "yyyy-MM-dd";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
            builder.OpenElement(1, "input");
            AddInputAttributes(builder, "k-datepicker");
            // Only Format "MM/yyyy" gives a month input; other formats and BottomView are ignored,
            // unlike Telerik, which displays the value by Format and stops the calendar at
            // BottomView.
            builder.AddAttribute(104, "type", Format == "MM/yyyy" ? "month" : "date");
            builder.AddAttribute(105, "min", Min.ToString(InputFormat, CultureInfo.InvariantCulture));
            builder.AddAttribute(106, "max", Max.ToString(InputFormat, CultureInfo.InvariantCulture));
            builder.AddAttribute(107, "value", (Value as DateTime?)?.ToString(InputFormat, CultureInfo.InvariantCulture));
            builder.AddAttribute(108, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputChanged));
            builder.CloseElement();
        }

        private async Task OnInputChanged(ChangeEventArgs e)
        {
            TValue value = default;
            if (DateTime.TryParseExact(e.Value as string, InputFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                value = ConvertTo(date < Min ? Min : date > Max ? Max : date);
            }
            await SetValueAsync(value);
            StateHasChanged();
        }
    }

    /// <summary>The placeholder texts of the date parts; a native date input shows its own, so this renders nothing.</summary>
    public class DatePickerFormatPlaceholder : ComponentBase
    {
        [Parameter] public string Year { get; set; }
        [Parameter] public string Month { get; set; }
        [Parameter] public string Day { get; set; }
    }
}
