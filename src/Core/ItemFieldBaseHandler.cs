/*
 * Base class for option-field handlers whose values are nullable structs. Display and DOM strings
 * come from each item's name and value. GetOption maps a value back to its item, and Parse turns a
 * string into a nullable value by delegating to the subclass's TryParse, so subclasses only supply
 * parsing.
 */
using System.Collections.Generic;
using System.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core
{
    public abstract class ItemFieldBaseHandler<TValue> : IOptionFieldHandler<Item<TValue>, TValue?>
    where TValue : struct, System.IEquatable<TValue>
    {

        // The display value for the item.
        public virtual string GetDisplay(Item<TValue> option) =>
            option.Name;

        // The value to be displayed in the DOM.
        // Not to be confused with the value returned by the item.
        public virtual string GetValue(Item<TValue> option) =>
            option.Value.ToString();

        public bool GetOption(TValue? value, IEnumerable<Item<TValue>> allOptions, out Item<TValue> option)
        {
            // A null value never matches an item, even if some item's value is the default.
            if (value is null)
            {
                option = null;
                return false;
            }

            // If several items share a value, the first one wins; an empty list gives false.
            var matchingOption = allOptions.FirstOrDefault(x => x.Value.Equals(value));
            if (matchingOption == null)
            {
                option = null;
                return false;
            }

            option = matchingOption;
            return true;
        }

        /// <summary>
        /// Null or empty strings are passed to TryParse unchanged, so its result decides them.
        /// </summary>
        public bool Parse(string value, out TValue? parsedValue)
        {
            var success = TryParse(value, out var result);
            if (success)
            {
                parsedValue = result;
                return success;
            }
            
            // Failure gives null rather than default(TValue), so a failed parse differs from a
            // parsed zero.
            parsedValue = null;
            return success;
        }

        protected abstract bool TryParse(string value, out TValue parsedValue);
    }
}
