/*
 * Builds the store selection configuration from the system's selectable stores and supplies
 * initial section data. Stores are grouped by their state id into LocationStoreMap, whose keys
 * match the state options offered. The store option field always starts empty and is filled per
 * state later by ResetLocationStore.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;

using UI.Model.Application;

public class StoreSelectionSectionMapper(SystemProvider systemProvider)
{
    private readonly SystemProvider _systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));

    public async Task<StoreSelectionSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
    {
        var sectionConfiguration = new StoreSelectionSectionConfiguration();

        var storeResult = await _systemProvider.GetSelectableStores(cancellation);

        // Null, a null store list and an empty list all take the else branch, which still sets an
        // empty, non-null map.
        if (storeResult is not null and { SelectableStores: not null } && storeResult.SelectableStores.Any())
        {
            // Get distinct States from Stores
            var states = storeResult.SelectableStores
                .Select(s => new State { Abbreviation = s.StateAbbrev, Name = s.StateName, StateId = s.StateId })
                .DistinctBy(s => s.StateId).ToList();

            // Example: stores A and B in state 5 and C in state 7 give states [5, 7] and the map
            // {5: [A, B], 7: [C]}. When stores share a state id, the first one's abbreviation and
            // name are kept for that state.
            var locationStoreMap = new System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<Store>>();
            foreach (var state in states)
            {
                var storesForState = storeResult.SelectableStores.Where(s => s.StateId == state.StateId);

                // States are distinct by id, so each key is created once here.
                if (!locationStoreMap.ContainsKey(state.StateId))
                {
                    locationStoreMap[state.StateId] = [];
                }

                locationStoreMap[state.StateId].AddRange(storesForState);
            }

            sectionConfiguration.LocationState = helper.CreateOptionField(ApplicationFieldType.LocationState, states.ToArray());
            sectionConfiguration.LocationStoreMap = locationStoreMap;
        }
        else
        {
            sectionConfiguration.LocationState = helper.CreateOptionField<State>(ApplicationFieldType.LocationState, []);
            sectionConfiguration.LocationStoreMap = new System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<Store>>();
        }


        sectionConfiguration.Title = helper.Title;
        sectionConfiguration.LocationStore = helper.CreateOptionField<Store>(ApplicationFieldType.LocationStore, []);
        return sectionConfiguration;
    }

    public void MapToApplication(ApplicationModel application,
        StoreSelectionSectionData data)
    {
    }

    public StoreSelectionSectionData MapToSection(ApplicationModel application)
    {
        // Returns fresh data with both ids 0, regardless of the application.
        return new StoreSelectionSectionData {LocationStateId = 0, LocationStoreId = 0};
    }
}
