/*
 * Supports the supplemental step of a loan application. A Blazor component picks which borrower's
 * supplemental data to edit and reruns template scripts after each application update. A mapper
 * builds the section's field configuration and copies answers between the section model and the
 * application model. MapToApplication writes to the main borrower or to the first coborrower,
 * depending on the borrower count. MapToSection reads back from the main borrower's information
 * only.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.SupplementalSection;

public partial class SupplementalSection
{
    [Parameter] public Model.LoanApplication Application { get; set; } = default!;
    [CascadingParameter] private SectionNavigationContext NavigationContext { get; set; } = default!;
    [Inject] private TemplateScriptsHelper TemplateScriptsHelper { get; set; } = default!;
    
    /// <summary>
    /// Configuration always comes from the main application's section, even when Data comes from
    /// the coborrower application.
    /// </summary>
    private SupplementalSectionConfiguration Configuration => Application.SupplementalSection.Configuration;

    /// <summary>
    /// With exactly one borrower the main application's data is edited; any other count, for
    /// example 2, switches to the coborrower application's section data.
    /// </summary>
    private SupplementalSectionData Data =>
        Application.NumberOfBorrowers == 1
            ? Application.SupplementalSection.Data
            : Application.CoborrowerApplication.SupplementalSection.Data;

    private bool isBusy;
    
    private void BusyChanged(bool newBusy)
    {
        isBusy = newBusy;
    }

    /// <summary>
    /// Passes whether navigation is on the last section, the application id, this section's
    /// position in the navigation and the navigation context's application to the script runner.
    /// </summary>
    private async Task OnAfterApplicationUpdate()
    {
        await TemplateScriptsHelper.RunScripts(
            NavigationContext.IsOnLastSection, 
            Application.ApplicationId, 
            NavigationContext.GetSectionIndex(ApplicationSectionType.Supplemental), 
            NavigationContext.Application
        );
    }
}

public class SupplementalSectionConfiguration
{
    public string Title { get; set; } = default!;
    public ApplicationOptionField<EnumOption<MaritalStatus>> MaritalStatus { get; set; } = default!;
    public ApplicationField NumberOfDependents { get; set; } = default!;
    public ApplicationOptionField<OptionItem> ModeOfTransportation { get; set; } = default!;
    public ApplicationField TotalMonthlyExpensesExcludingRentAndMortgage { get; set; } = default!;
    public ApplicationOptionField<OptionItem> TimeInTheCountry { get; set; } = default!;
    public ApplicationOptionField<Item<bool>> PaydayLoanInLastSixMonths { get; set; } = default!;
    public string ConsentsTitle { get; set; } = default!;
    public ApplicationConsent[] ConsentDocuments { get; set; } = default!;
}

/// <summary>
/// The nullable properties hold a section with no answers as all nulls, which is what MapToSection
/// returns when the application has no supplemental information.
/// </summary>
public class SupplementalSectionData
{
    public MaritalStatus? MaritalStatus { get; set; }
    public uint? NumberOfDependents { get; set; }
    /// <summary>
    /// Holds the id of an option item from the mode-of-transportation list that LoadConfiguration
    /// fetches.
    /// </summary>
    public uint? ModeOfTransportationId { get; set; }
    public decimal? TotalMonthlyExpensesExcludingRentAndMortgage { get; set; }
    public uint? TimeInTheCountryId { get; set; }
    public bool? PaydayLoanInLastSixMonths { get; set; }
    public uint[] SelectedConsentDocumentIds { get; set; } = default!;
}

public class SupplementalSectionMapper
{
    private readonly SystemProvider _systemProvider;

    public SupplementalSectionMapper(SystemProvider systemProvider)
    {
        // Rejects a null provider at construction, so the option lookups in LoadConfiguration can
        // rely on it.
        _systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
    }

    public async Task<SupplementalSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
    {
        // Both requests start before either is awaited, so the two option lists load concurrently
        // rather than one after the other.
        var modesOfTransportationTask = _systemProvider.GetOptionItems(OptionClass.ModesOfTransportation, cancellation);
        var timesInTheCountryTask = _systemProvider.GetOptionItems(OptionClass.TimeInTheUs, cancellation);

        var modesOfTransportation = await modesOfTransportationTask;
        var timesInTheCountry = await timesInTheCountryTask;

        // The Yes and No choices are built locally rather than fetched; their labels come from
        // resource strings, and they map to true and false.
        var paydayLoanInLastSixMonthsOptions = new Item<bool>[]
        {
            new() {Name = helper.ResourceString("Yes"), Value = true},
            new() {Name = helper.ResourceString("No"), Value = false}
        };

        return new SupplementalSectionConfiguration
        {
            Title = helper.Title,
            MaritalStatus = helper.CreateOptionEnumField<MaritalStatus>(ApplicationFieldType.MaritalStatus),
            ModeOfTransportation =
                helper.CreateOptionField(ApplicationFieldType.ModeOfTransportation, modesOfTransportation),
            NumberOfDependents = helper.CreateField(ApplicationFieldType.NumOfDependents),
            PaydayLoanInLastSixMonths = helper.CreateOptionField(ApplicationFieldType.PaydayInLastSixMonths, paydayLoanInLastSixMonthsOptions),
            TimeInTheCountry = helper.CreateOptionField(ApplicationFieldType.TimeInTheUs, timesInTheCountry),
            TotalMonthlyExpensesExcludingRentAndMortgage = helper.CreateField(ApplicationFieldType.TotalMonthlyExpensesExcludingRentAndMortgage),
            ConsentsTitle = helper.ConsentsHeading,
            ConsentDocuments = helper.CreateConsents()
        };
    }

    /// <summary>
    /// numberOfBorrowers defaults to 1, so callers that leave it out write to the main borrower.
    /// </summary>
    public void MapToApplication(ApplicationModel application, SupplementalSectionData data, int numberOfBorrowers = 1)
    {
        // The marital status enum is stored as its uint value. Selected consent document ids are
        // not copied into this model.
        var supplementalInformation = new SupplementalInformationModel()
        {
            MaritalStatusId = data.MaritalStatus != null ? (uint)data.MaritalStatus : null,
            ModeOfTransportationId = data.ModeOfTransportationId,
            NumberOfDependents = data.NumberOfDependents,
            TimeInTheCountryId = data.TimeInTheCountryId,
            TotalMonthlyExpensesExcludingRentAndMortgage = data.TotalMonthlyExpensesExcludingRentAndMortgage,
            PaydayInLastSixMonths = data.PaydayLoanInLastSixMonths,
        };
        
        // With more than one borrower, only the first coborrower receives the data, so Coborrowers
        // needs at least one entry.
        if (numberOfBorrowers > 1)
        {
            application.Coborrowers[0].SupplementalInformation = supplementalInformation;
        }
        else
        {
            // The object assigned here is replaced on the next line, so the stored result is
            // always the newly built model.
            application.SupplementalInformation ??= new SupplementalInformationModel();
        
            application.SupplementalInformation = supplementalInformation;
        }
    }

    /// <summary>
    /// Reads only the main borrower's information, whatever the number of borrowers.
    /// </summary>
    public SupplementalSectionData MapToSection(ApplicationModel application)
    {
        var supplementalInformation = application.SupplementalInformation;
        
        if (supplementalInformation == null)
        {
            return new SupplementalSectionData();
        }
        
        // The stored id is cast back to the MaritalStatus enum, so an id of 2 becomes the member
        // whose value is 2. Consent selections always start empty.
        return new SupplementalSectionData
        {
            MaritalStatus = (MaritalStatus?)supplementalInformation.MaritalStatusId,
            ModeOfTransportationId = supplementalInformation.ModeOfTransportationId,
            NumberOfDependents = supplementalInformation.NumberOfDependents,
            PaydayLoanInLastSixMonths = supplementalInformation.PaydayInLastSixMonths,
            TimeInTheCountryId = supplementalInformation.TimeInTheCountryId,
            TotalMonthlyExpensesExcludingRentAndMortgage = supplementalInformation.TotalMonthlyExpensesExcludingRentAndMortgage,
            SelectedConsentDocumentIds = Array.Empty<uint>()
        };
    }
}
