/*
 * Drives the store location choice for a loan application. On initialization it asks
 * LoanApplicationProvider for a resolved store and turns the result into a state and store
 * selection, and the configuration's ResetLocationStore fills the store dropdown for the chosen
 * state. After a section update it reports or re-resolves the store, checks customer eligibility
 * to allow or cancel navigation, then runs template scripts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;

using UI.Model;

public partial class StoreSelectionSection
{
    private bool isBusy;

    [Parameter] public LoanApplication Application { get; set; }

    [CascadingParameter] private SectionNavigationContext NavigationContext { get; set; }

    [Inject] private LoanApplicationProvider LoanApplicationProvider { get; set; }

    [Inject] private LoanApplicationService LoanApplicationService { get; set; }

    [Inject] private TemplateScriptsHelper TemplateScriptsHelper { get; set; }

    [Inject] private IStringLocalizer<StoreSelectionSectionStrings> StringResource { get; set; }

    private StoreSelectionSectionConfiguration Configuration => Application.StoreSelectionSection.Configuration;

    /// <summary>
    /// With one borrower this is the primary section's data; any other count uses the coborrower
    /// application's section.
    /// </summary>
    private StoreSelectionSectionData Data =>
        Application.NumberOfBorrowers == 1
            ? Application.StoreSelectionSection.Data
            : Application.CoborrowerApplication.StoreSelectionSection.Data;

    protected override async Task OnInitializedAsync()
    {
        await GetResolvedStore();
        await base.OnInitializedAsync();
    }

    private async Task GetResolvedStore()
    {
        // Store 0 is passed here, whereas a store update passes the selected store; a
        // ResolvedStoreLocation of 0 counts as unresolved.
        var resolvedStore = await LoanApplicationProvider.ResolveStore(Application.ApplicationId, 0, CancellationToken.None);

        if (resolvedStore.ResolvedStoreLocation == 0)
        {
            // When unresolved, try to find any store, in hopes the physical location of the IP is close enough
            Data.LocationStateId = Configuration.LocationStoreMap.Values.SelectMany(v => v)
                .Where(v => v.StateAbbrev == Application?.AddressSection?.Data?.State)
                .FirstOrDefault()?.StateId;
            Data.LocationStoreId = default(uint?);

            // When no store matches the address state, the state is null and StateChanged clears
            // the store and its list.
            StateChanged(Data.LocationStateId);
        }
        else
        {
            Data.LocationStoreId = default(uint?);
            Data.LocationStoreId = resolvedStore.ResolvedStoreLocation;
            // Example: with no state selected and resolved store 12 listed under state 5, this
            // returns 5 and loads state 5's stores. If no state lists store 12, it empties the
            // list and returns 0, and both ids are cleared below.
            uint? newState = Configuration.ResetLocationStore(Data);
            if (newState != null && newState != 0)
            {
                Data.LocationStateId = newState;
                // Set again because ResetLocationStore clears the store id when the store is not
                // in the state it settles on.
                Data.LocationStoreId = resolvedStore.ResolvedStoreLocation;
            }
            else
            {
                Data.LocationStateId = default(uint?);
                Data.LocationStoreId = default(uint?);
            }
        }

        StateHasChanged();
    }

    private async Task OnAfterApplicationUpdate(ApplicationSectionDetails applicationSectionDetails)
    {
        // A store update reports the selected store (0 when none) as the resolved store; any other
        // section update re-runs the resolution.
        if (applicationSectionDetails.ApplicationSectionType == ApplicationSectionType.SelectStoreLocation)
        {
            // If we just updated the store selection, use that store for the resolved store
            await LoanApplicationProvider.ResolveStore(Application.ApplicationId,
                Data.LocationStoreId.GetValueOrDefault(), CancellationToken.None);
        }
        else
        {
            await GetResolvedStore();
        }

        bool canContinue = await LoanApplicationService.CheckCustomerEligibility(Application, CancellationToken.None);
        // A false eligibility result cancels the pending navigation; the scripts below still run
        // either way.
        applicationSectionDetails.CancelNavigation = !canContinue;

        // have to try Pre PageScripts when the next button is pressed
        await TemplateScriptsHelper.RunScripts(NavigationContext.IsOnLastSection,
            this.Application.ApplicationId,
            this.NavigationContext.GetSectionIndex(ApplicationSectionType.SelectStoreLocation),
            this.NavigationContext.Application);
    }

    private void StateChanged(uint? val)
    {
        Data.LocationStateId = val;
        if (val is null)
        {
            Data.LocationStoreId = null;
            Configuration.LocationStore.Items = [];
        }
        else
        {
            // A null result means there is no store map, so the store is cleared. Otherwise a
            // differing result replaces the state: a state missing from the map becomes the state
            // that lists the current store, or 0 when no state lists it.
            uint? newState = Configuration.ResetLocationStore(Data);
            if (newState is null)
            {
                Data.LocationStoreId = null;
            }

            if (newState != Data.LocationStateId)
            {
                Data.LocationStateId = newState;
            }
        }
    }

    private void BusyChanged(bool newBusy)
    {
        isBusy = newBusy;
    }
}
