/*
 * Parses uint field values with uint.TryParse, so negative or non-numeric text fails.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class UIntItemFieldBaseHandler : ItemFieldBaseHandler<uint>
{
    protected override bool TryParse(string value, out uint parsedValue)
    {
        return uint.TryParse(value, out parsedValue);
    }
}
