/*
 * Checkbox input whose own IsChecked flag is flipped by CheckChanged and reported through
 * OnCheckChange, kept apart from the nullable bool bound value that parsed text fills.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input;


public partial class FormCheckboxInput : FormInputBase<ApplicationField, bool?>

{

    [Parameter]
    public EventCallback<bool> OnCheckChange { get; set; }

    [Parameter]
    public bool IsChecked { get; set; }

    async Task CheckChanged()
    {
        System.Console.WriteLine("IsChecked Before");

        System.Console.WriteLine(IsChecked);

        // Flipping before the callback means the parent gets the new state: false becomes true and
        // true is passed.
        IsChecked = !IsChecked;
        System.Console.WriteLine("IsChecked After");

        System.Console.WriteLine(IsChecked);
        await OnCheckChange.InvokeAsync(IsChecked);
    }

    protected override bool TryParseValueFromString(string value, out bool? result, out string validationErrorMessage)
    {
        result = default;
        validationErrorMessage = null;

        // Accepts "true" or "false" in any letter case; other text fails and leaves result null.
        var success = bool.TryParse(value, out var parsedValue);
        if (!success)
            return false;
        result = parsedValue;
        return true;
    }
}
