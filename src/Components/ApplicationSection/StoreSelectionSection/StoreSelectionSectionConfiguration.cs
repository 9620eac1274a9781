using System.Collections.Generic;
using System.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;

public class StoreSelectionSectionConfiguration
{
    public string Title { get; set; }

    public ApplicationOptionField<State> LocationState { get; set; }

    public ApplicationOptionField<Store> LocationStore { get; set; }

    public Dictionary<uint, List<Store>> LocationStoreMap { get; set; }

    /// <summary>
    /// Resets the LocationStore dropdown given the current location state selection
    /// </summary>
    /// <returns>The uint value of the state the store belongs to, 0 if no state was found, or null if there is no store map</returns>
    public uint? ResetLocationStore(StoreSelectionSectionData data)
    {
        if (LocationStoreMap is null)
        {
            return default(uint?);
        }

        uint eligStoreId = data.LocationStoreId ?? 0;

        uint state = data.LocationStateId ?? 0;
        // An unknown state becomes 0, so the first state listing the store is adopted.
        if (!LocationStoreMap.ContainsKey(state))
        {
            // Reset to first state in our first state key
            state = 0;
        }

        bool foundStoreInState = false;
        foreach (var key in LocationStoreMap.Keys)
        {
            // A store id may appear under several states; the first match in the chosen state, or
            // any state when none is chosen, wins.
            foreach (var s in LocationStoreMap[key].Where(s => s.StoreId == eligStoreId))
                // Check to see how many states given EligibleLocationList has this store too
            {
                // Multiple states have this store id, and their dropdown is clean, so
                // Use the state we are currently checking
                if (state == 0 || state == s.StateId)
                {
                    state = s.StateId;
                    foundStoreInState = true;
                    break;
                }
            }

            if (foundStoreInState)
            {
                break;
            }
        }


        if (state > 0) // We will reset
        {
            if (!foundStoreInState)
            {
                data.LocationStoreId = default(uint?);
            }

            LocationStore.Items = LocationStoreMap[state].ToArray();

            return state;
        }

        // Reached when no state could be chosen; the store list is emptied and 0 is returned.
        LocationStore.Items = [];
        return 0;
    }
}
