/*
 * Binds lists of EnumOption entries to a nullable enum value. The option's name is shown and its
 * value is the option text. Null is a real choice that matches an option whose value is empty.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class NullableEnumItemFieldHandler<TEnum> : IOptionFieldHandler<EnumOption<TEnum>, TEnum?> where TEnum : struct
{
    public string GetDisplay(EnumOption<TEnum> option)
    {
        return option.Name;
    }

    public string GetValue(EnumOption<TEnum> option)
    {
        return option.Value.ToString();
    }

    public bool GetOption(TEnum? value, IEnumerable<EnumOption<TEnum>> allOptions,
        [NotNullWhen(true)] out EnumOption<TEnum>? parsedValue)
    {
        // A null value selects the first option with no enum value, and it succeeds only if the
        // list has such an entry.
        if (value is null)
        {
            parsedValue = allOptions.FirstOrDefault(option => !option.Value.HasValue);
            return parsedValue is not null;
        }

        // Values cast to the enum but not defined in it fail here, before any search of the list.
        if (!Enum.IsDefined(typeof(TEnum), value))
        {
            parsedValue = null;
            return false;
        }

        var option = allOptions.FirstOrDefault(x => x.Value.Equals(value));

        if (option == null)
        {
            parsedValue = null;
            return false;
        }

        parsedValue = option;
        return true;
    }

    public bool Parse(string? value, [NotNullWhen(true)] out TEnum? result)
    {
        // Null or empty text means no selection and succeeds with null; otherwise Enum.TryParse
        // accepts a member name or a numeric string.
        if (string.IsNullOrEmpty(value))
        {
            result = null;
            return true;
        }

        object? outResult = null;
        if (Enum.TryParse(typeof(TEnum), value, out outResult))
        {
            result = (TEnum)outResult;
            return true;
        }

        result = null;
        return false;
    }
}
