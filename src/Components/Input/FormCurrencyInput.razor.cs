/*
 * Currency input bound to a nullable decimal, with text converted both ways in the invariant
 * culture so "." is always the decimal separator. JavaScript pushes unmasked text back through
 * OnValueChanged, which feeds the same parse path as typed input.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input;

public partial class FormCurrencyInput : FormInputBase<ApplicationField, decimal?>
{
    [Inject]
    IJSRuntime JSRuntime { get; set; }

    [Parameter]
    public int Decimals { get; set; } = 2;

    [Parameter]
    public string Format { get; set; }

    [Parameter]
    public decimal Step { get; set; }

    DotNetObjectReference<FormCurrencyInput> _interopThis;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override string FormatValueAsString(decimal? value)
    {
        if (!value.HasValue) return string.Empty;

        // Example: 1.50m gives "1.50", since the stored scale is kept; no grouping or currency
        // symbol is added.
        return value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    protected override bool TryParseValueFromString(string value, out decimal? result, out string validationErrorMessage)
    {
        result = default;
        validationErrorMessage = null;
        // This parses with the invariant culture, matching the invariant text that
        // FormatValueAsString writes, so "." is the decimal separator everywhere.
        var success = decimal.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var parsedValue);

        // NumberStyles.Number allows a sign, surrounding spaces and "," grouping, so "1,234.50"
        // parses to 1234.50, while "$5" fails and result stays null.
        if (!success)
            return false;

        result = parsedValue;
        return true;
    }

    /// <summary>
    /// Assigning CurrentValueAsString parses the text and notifies the form, so the comparison
    /// skips identical text.
    /// </summary>
    [JSInvokable]
    public void OnValueChanged(string UnmaskedValue)
    {
        // Stops this infinate re-rendering.
        if (CurrentValueAsString !=  UnmaskedValue) 
            CurrentValueAsString = UnmaskedValue;
    }
}
