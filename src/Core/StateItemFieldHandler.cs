/*
 * Binds State lists to the state abbreviation as the field value, showing the name and matching on
 * the abbreviation.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class StateItemFieldHandler : IOptionFieldHandler<State, string>
{
    public string GetDisplay(State state)
    {
        return state.Name;
    }

    public string GetValue(State state)
    {
        return state.Abbreviation;
    }

    public bool GetOption(string abbreviation, IEnumerable<State> allStates,
        [NotNullWhen(true)] out State? state)
    {
        // Blank abbreviations fail without a search; the match is case-sensitive, so "tx" does not
        // find "TX".
        if (string.IsNullOrWhiteSpace(abbreviation))
        {
            state = default;
            return false;
        }

        var foundState = allStates.FirstOrDefault(x => x.Abbreviation == abbreviation);

        if (foundState is null)
        {
            state = default;
            return false;
        }
        state = foundState;
        return true;
    }

    public bool Parse(string? abbreviation, [NotNullWhen(true)] out string? parsedValue)
    {
        // Any text, including null, is accepted unchanged.
        parsedValue = abbreviation;
        return true;
    }
}
