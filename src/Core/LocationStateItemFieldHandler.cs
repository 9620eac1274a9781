/*
 * Maps State records to a nullable unsigned id for an option field, showing the name and using the
 * id as both the option value and the lookup key.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class LocationStateItemFieldHandler : IOptionFieldHandler<State, uint?>
{
    public string GetDisplay(State state)
    {
        return state.Name;
    }

    public string GetValue(State state)
    {
        return state.StateId.ToString();
    }

    /// <summary>
    /// Fails with no state for a null id or when nothing matches; if ids repeat, the first match
    /// wins.
    /// </summary>
    public bool GetOption(uint? stateId, IEnumerable<State> allStates,
        [NotNullWhen(true)] out State state)
    {
        if (stateId == null)
        {
            state = default;
            return false;
        }

        var foundState = allStates.FirstOrDefault(x => x.StateId == stateId);

        if (foundState is null)
        {
            state = default;
            return false;
        }

        state = foundState;
        return true;
    }

    /// <summary>
    /// Null parses as a valid empty choice with a null result; "12" gives 12, while "-1" or "abc"
    /// fails.
    /// </summary>
    public bool Parse(string? stateId, out uint? parsedValue)
    {
        if (stateId is null)
        {
            parsedValue = null;
            return true;
        }

        var isUintSuccess = uint.TryParse(stateId, out var uintParsedValue);
        if (isUintSuccess)
        {
            parsedValue = uintParsedValue;
            return isUintSuccess;
        }

        parsedValue = null;
        return isUintSuccess;
    }
}
