/*
 * Loads the loan request configuration, fetching purpose-of-loan options from the system provider.
 * Maps the loan amount and purpose between the section data and the application model.
 */
using System;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;

public class LoanRequestSectionMapper
{
	private readonly SystemProvider   _systemProvider;
 
    public LoanRequestSectionMapper(SystemProvider systemProvider)
	{
		// Throws ArgumentNullException at construction when no provider is given, so
		// LoadConfiguration calls it without checks.
		_systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
    }

    public async Task<LoanRequestSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation )
    {
		// The cancellation token goes only to this call; the helper calls that follow do not
		// receive it.
		var purposeOfLoanItems = await _systemProvider.GetOptionItems(OptionClass.PurposeOfLoan, cancellation);

		var configuration = new LoanRequestSectionConfiguration
		{
			Title = helper.Title,
			PurposeOfLoan = helper.CreateOptionField(ApplicationFieldType.PurposeOfLoan, purposeOfLoanItems),
			AmountRequested = helper.CreateField(ApplicationFieldType.AmountDesired),
			ConsentsTitle = helper.ConsentsHeading,
			ConsentDocuments = helper.CreateConsents()
        };

		return configuration;
    }

	/// <summary>
	/// Only the amount and purpose are copied to the model; consent selections are not.
	/// </summary>
	public void MapToApplication( Model.Application.ApplicationModel application, LoanRequestSectionData data, int numberOfBorrowers = 1)
	{

		var model = new LoanRequestModel
		{
			AmountRequested = data.AmountRequested,
			PurposeOfLoanId = data.PurposeOfLoanId
		};

		// With two or more borrowers the model goes to the first co-borrower entry, so Coborrowers
		// must hold at least one entry. One borrower, or the default argument, writes the primary
		// LoanRequestInformation.
		if(numberOfBorrowers > 1)
		{
			application.Coborrowers[0].LoanRequestInformation = model;
		}
		else
		{
			if(application.LoanRequestInformation == null)
				application.LoanRequestInformation = new LoanRequestModel();

			application.LoanRequestInformation = model;
		}


	}

    public LoanRequestSectionData MapToSection(Model.Application.ApplicationModel application)
    {
        var data = new LoanRequestSectionData
        {
            AmountRequested = application.LoanRequestInformation?.AmountRequested,
            PurposeOfLoanId = application.LoanRequestInformation?.PurposeOfLoanId,
            SelectedConsentDocumentIds = [],
        };

        return data;
    }
}
