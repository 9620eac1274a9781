/*
 * Binds OptionItem lists to a nullable unsigned id, looking options up by id and showing their
 * text in the current UI culture when a translation exists.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class OptionItemFieldHandler : IOptionFieldHandler<OptionItem, uint?>
{
    public string GetDisplay(OptionItem option)
    {
        // Takes the first translation whose culture name equals the current culture, such as
        // "es-MX"; with no translations or no match, it falls back to the base item text.
        return option.Languages?.FirstOrDefault(lang => lang.CultureName == CultureInfo.CurrentCulture.Name)?.Item ??
               option.Item;
    }

    public string GetValue(OptionItem option)
    {
        return option.OptionItemId.ToString();
    }

    public bool GetOption(uint? value, IEnumerable<OptionItem> allOptions, [NotNullWhen(true)] out OptionItem option)
    {
        if (value is null)
        {
            option = null;
            return false;
        }

        var foundOption = allOptions.FirstOrDefault(x => x.OptionItemId == value);

        if (foundOption is null)
        {
            option = default;
            return false;
        }

        option = foundOption;
        return true;
    }

    public bool Parse(string? value, out uint? parsedValue)
    {
        // Unlike the location handlers, null fails here because uint.TryParse rejects it, so an
        // empty selection does not parse.
        var isUintSuccess = uint.TryParse(value, out var uintParsedValue);
        if (isUintSuccess)
        {
            parsedValue = uintParsedValue;
            return isUintSuccess;
        }

        parsedValue = null;
        return isUintSuccess;
    }
}
