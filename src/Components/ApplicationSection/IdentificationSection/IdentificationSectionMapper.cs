/*
 * Moves identification data between the loan application model and the UI section.
 * LoadConfiguration fetches states and ID-type options from SystemProvider, then builds the
 * configuration for each field through the caller's helper. MapToApplication writes section values
 * as an identification card on the first co-borrower or the applicant. MapToSection reads the
 * application's identification back into section data.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;

public class IdentificationSectionMapper
{
    private readonly SystemProvider _systemProvider;

    public IdentificationSectionMapper(SystemProvider systemProvider)
    {
        _systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
    }

    public async Task<IdentificationSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
    {
        // Both requests start before either is awaited, so they run concurrently; the two awaits
        // then wait only as long as the slower one.
        var statesTask = _systemProvider.GetStates(cancellation);
        var identificationTypesTask = 
            _systemProvider.GetOptionItems(OptionClass.CustomerIdTypes, cancellation);

        var states = await statesTask;
        var identificationTypes = await identificationTypesTask;
        
        return new IdentificationSectionConfiguration
        {
            Title = helper.Title,
            IdentificationTypeId = helper.CreateOptionField(ApplicationFieldType.IdType, identificationTypes),
            Number = helper.CreateField(ApplicationFieldType.IdNumber),
            IdState = helper.CreateOptionField<Model.State>(ApplicationFieldType.IdState, states.Items),
            IssuedDate = helper.CreateField(ApplicationFieldType.IdIssueDate),
            ExpirationDate = helper.CreateField(ApplicationFieldType.IdExpireDate),
            ConsentsTitle = helper.ConsentsHeading,
            ConsentDocuments = helper.CreateConsents()
        };
    }

    /// <summary>
    /// numberOfBorrowers picks the target: with the default 1 the applicant gets the card, while
    /// any value above 1, e.g. 2, writes Coborrowers[0], which needs at least one entry.
    /// </summary>
    public void MapToApplication(ApplicationModel application, IdentificationSectionData data, int numberOfBorrowers = 1)
    { 
        // A new card is built each call, so null fields in the section overwrite whatever
        // identification was stored before.
        var id = new IdentificationCardModel()
        {
            LocalId = data.LocalId,
            Number = data.Number,
            IdentificationTypeId = data.IdentificationTypeId,
            ExpirationDate = data.ExpirationDate,
            IssueDate = data.IssuedDate,
            IssuerStateAbbreviation = data.IdStateAbbreviation
        };
        if(numberOfBorrowers > 1)
        {
            application.Coborrowers[0].Identification = id;
        }
        else 
        {
            if(application.Applicant.Identification == null)
                application.Applicant.Identification = new IdentificationCardModel();
            application.Applicant.Identification = id;
        }
    }

    /// <summary>
    /// This reads the applicant's identification, which MapToApplication writes, with every field
    /// null when it is missing, and always starts with no consents selected.
    /// </summary>
    public IdentificationSectionData MapToSection(ApplicationModel application) 
    {
        // Copies the applicant's card to the application-level Identification only when that is
        // unset, so this read also modifies the application; an already set application-level card
        // wins over one MapToApplication put on the applicant.
        application.Identification ??= application.Applicant?.Identification;
        return new IdentificationSectionData
        {
            LocalId = application.Identification?.LocalId,
            ExpirationDate = application.Identification?.ExpirationDate,
            IdentificationTypeId = application.Identification?.IdentificationTypeId,
            IdStateAbbreviation = application.Identification?.IssuerStateAbbreviation,
            IssuedDate = application.Identification?.IssueDate,
            Number = application.Identification?.Number,
            SelectedConsentDocumentIds = []
        };
    }
}
