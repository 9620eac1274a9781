using System;
using System.Collections.Generic;
using System.Linq;
using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core
{
    /// <summary>
    /// Maps enum values to dropdown options; TEnum is only constrained to struct, so a non-enum
    /// type fails at runtime in the Enum calls.
    /// </summary>
    public class EnumItemFieldHandler<TEnum> : IOptionFieldHandler<Model.EnumOption<TEnum>, TEnum> where TEnum : struct
    {
        // The display value for the item.
        public string GetDisplay(Zenlaria.Lms.App.LoanApplication.UI.Model.EnumOption<TEnum> option) =>
            option.Name;

        // The value to be displayed in the DOM.
        // Not to be confused with the value returned by the item.
        public string GetValue(Zenlaria.Lms.App.LoanApplication.UI.Model.EnumOption<TEnum> option) =>
            option.Value.ToString();

        // Given an input value, identify the correct option and return it.
        public bool GetOption(TEnum value, IEnumerable<Model.EnumOption<TEnum>> allOptions, out Model.EnumOption<TEnum> parsedValue)
        {
            // Values outside the declared members, such as a cast integer, never match an option
            // and are rejected before the search.
            if (!Enum.IsDefined(typeof(TEnum), value))
            {
                parsedValue = null;
                return false;
            }

            // Takes the first match, so a duplicate value in the option list always resolves to
            // the earlier entry.
            var matchingOption = allOptions.FirstOrDefault(x => x.Value.Equals(value));
            if (matchingOption == null)
            {
                parsedValue = null;
                return false;
            }

            parsedValue = matchingOption;
            return true;
        }

        public bool Parse(string value, out TEnum result)
        {
            // An empty or null input counts as a successful parse to the default enum value, not
            // as a failure.
            if (string.IsNullOrEmpty(value))
            {
                result = default;
                return true;
            }

            object parsedEnum = null;
            // Enum.TryParse also accepts numeric strings and undefined numbers; GetOption later
            // rejects those.
            if (Enum.TryParse(typeof(TEnum), value, out parsedEnum))
            {
                result = (TEnum)parsedEnum;
                return true;
            }
            
            result = default;
            return false;
        }
    }
}
