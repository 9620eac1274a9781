/*
 * Maps Store records to a nullable unsigned id for an option field, showing the store name and
 * using the id as both the option value and the lookup key.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class LocationStoreItemFieldHandler : IOptionFieldHandler<Store, uint?>
{
    public string GetDisplay(Store store)
    {
        return store.StoreName;
    }

    public string GetValue(Store store)
    {
        return store.StoreId.ToString();
    }

    /// <summary>
    /// Fails with no store for a null id or when nothing matches; if ids repeat, the first match
    /// wins.
    /// </summary>
    public bool GetOption(uint? storeId, IEnumerable<Store> allStores,
        [NotNullWhen(true)] out Store store)
    {
        if (storeId == null)
        {
            store = default;
            return false;
        }

        var foundStore = allStores.FirstOrDefault(x => x.StoreId == storeId);

        if (foundStore is null)
        {
            store = default;
            return false;
        }

        store = foundStore;
        return true;
    }

    /// <summary>
    /// Null is accepted as an empty choice with a null result; "7" becomes 7, while "-3" or "x"
    /// fails.
    /// </summary>
    public bool Parse(string? storeId, out uint? parsedValue)
    {
        if (storeId is null)
        {
            parsedValue = null;
            return true;
        }

        var isUintSuccess = uint.TryParse(storeId, out var uintParsedValue);
        if (isUintSuccess)
        {
            parsedValue = uintParsedValue;
            return isUintSuccess;
        }

        parsedValue = null;
        return isUintSuccess;
    }
}
