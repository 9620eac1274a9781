using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using System;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input;


public partial class FormInputSelect<TOption, TValue> : FormInputBase<ApplicationOptionField<TOption>, TValue>
{
    [Inject]
    public IOptionFieldHandler<TOption, TValue> FieldHandler { get; set; }

    /// <summary>
    /// Defaults to true from the constructor. With exactly one item, the select is replaced by a
    /// disabled box showing that item.
    /// </summary>
    [Parameter]
    public bool ForceSelectionOnSingleItem { get; set; }

    [Parameter]
    public ValidateFieldsManuallyArgs ValidateFieldsManually { get; set; }

    [Parameter]
    public EventCallback<ChangeEventArgs> OnInput { get; set; }

    public FormInputSelect()
    {
        ForceSelectionOnSingleItem = true;
    }

    public override string InputCssClass
    {
        get
        {
            var valid = EditContext?.FieldCssClass(FieldIdentifier) ?? string.Empty;
            return "form-select " + valid;
        }
    }

    /// <summary>
    /// Will determine if the `item` selection should be forced and will
    /// disallow changing of the `item`
    /// </summary>
    bool IsForcedSelection
        => ForceSelectionOnSingleItem && FieldConfiguration.Items.Length == 1;

    protected override void OnParametersSet()
    {
        // This will set the initial value
        // if its the only item and no value has been pushed yet
        base.OnParametersSet();

        // This fills in the only item only when nothing is selected yet. An existing value is
        // kept, even if it does not match that item.
        if (IsForcedSelection && string.IsNullOrWhiteSpace(CurrentValueAsString))
        {
            // Setting CurrentValueAsString goes through TryParseValueFromString, so the value must
            // parse and match an item.
            CurrentValueAsString = FieldHandler.GetValue(FieldConfiguration.Items.First());
        }
    }

    void ValidateLocally(string input)
    {
        // Runs only when field names are supplied. A null args object or an empty list skips
        // validation entirely.
        var Validate = ValidateFieldsManually?.FieldNames?.Any() == true;

        if(Validate)
            foreach (var fieldName in ValidateFieldsManually.FieldNames)
            {
                try
                {
                    // Each name must be a property of the EditContext model.
                    var field = new FieldIdentifier(EditContext.Model, fieldName);

                    // "PrimaryPhoneTypeId" is skipped when the new selection is blank, so clearing
                    // the select does not flag it. Other fields are always validated.
                    if (!string.IsNullOrWhiteSpace(input) || fieldName != "PrimaryPhoneTypeId")
                        ValidateFieldsManually?.ValidationContext?.ValidateField(field);
                }
                catch (Exception)
                {
                }
            }
    }


    /// <summary>
    /// Method is used to force all external text inputs to conform to an expected `TValue` object through it's understanding of the `TValue` type.
    /// Such as when using a `string` type with a `decimal?` type then this method would return `false`.
    /// </summary>
    /// <param name="value">Any `string` value sent to the input, this is usually when `InputBase` initalized with `FormatValueAsString`.</param>
    /// <param name="result">The parsed value when successful.</param>
    /// <param name="validationErrorMessage">Error thrown when parsing fails.</param>
    /// <returns>
    /// Used to determine if the external `string` input contained a vaild parsible `TValue` type.
    /// </returns>
    protected override bool TryParseValueFromString(string value, out TValue result, out string validationErrorMessage)
    {
        result = default;
        validationErrorMessage = null;

        // This rejects text the handler cannot parse, and also a parsed value that matches none of
        // the configured items, so stale values fail.
        var success = FieldHandler.Parse(value, out TValue parsedValue);

        if (!success)
            return false;
        var optionFound = FieldHandler.GetOption(parsedValue, FieldConfiguration.Items, out TOption val);

        if (!optionFound)
            return false;

        result = parsedValue;
        return true;
    }
}
