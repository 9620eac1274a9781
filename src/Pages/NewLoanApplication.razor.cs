using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages;

/// <summary>
/// Endpoint for new applications being started. Immediately navigates to /loan-application/{ApplicationId}
/// </summary>
[Route("/loan-application/new/{StartSection:int}")]
[Route("/loan-application/new")]
public class NewLoanApplication : ComponentBase
{
	[Parameter] public int? StartSection { get; set; }
	[Parameter][SupplyParameterFromQuery(Name = "firstname")] public string? FirstName { get; set; }
	[Parameter][SupplyParameterFromQuery(Name = "lastname")] public string? LastName { get; set; }
	[Parameter][SupplyParameterFromQuery(Name = "phone")] public string? PhoneNumber { get; set; }
	[Parameter][SupplyParameterFromQuery(Name = "qr")] public string? QrCode { get; set; }

	[Inject] private LoanApplicationProvider ApplicationProvider { get; set; } = null!;
	[Inject] private SystemProvider SystemProvider { get; set; } = null!;
	[Inject] private SessionContext SessionContext { get; set; } = null!;
	[Inject] private Navigation Navigation { get; set; } = null!;
	[Inject] private NavigationManager NavigationManager { get; set; } = null!;

	/// <summary>
	/// Builds initial applicant data from the query string, creates the application, and sends the
	/// browser to it with a start section.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		// dp Collect initial values from query string (if supplied) for new loan applications
		var initialApplicationV1 =
			new ApplicationModel
			{
				Applicant = new ApplicantModel
				{
					FirstName = FirstName,
					LastName = LastName,
				},
			};

		// Only this V2 model goes to the server; the V1 model is built but never sent.
		var applicationV2 =
			new ApplicationModelV2
			{
				PrimaryApplicant = new ApplicantModelV2
				{
					FirstName = FirstName,
					LastName = LastName,
				},
			};

		if (!string.IsNullOrEmpty(PhoneNumber))
		{
			applicationV2.PrimaryApplicant.PhoneNumbers = new List<PhoneNumberModel>
			{
				new PhoneNumberModel { IsPrimary = true, Number = PhoneNumber },
			};
		}

		// dp clear any auth context from a previously loaded application to make sure no old data lingers & confuses anything later
		if (SessionContext.IsAuthenticated)
		{
			// Non-borrower sessions are cleared so a new application does not run under an old
			// login; borrower sessions stay so they can finish prequal and come back.
			if (SessionContext.UserKind != UserKind.Borrower)
			{
				// dp we can leave the session intact for borrowers to proceed with PQ and then return to application (ept token won't match when refresh token is requested and will cause unauthorized access)
				await SessionContext.ClearLogin();
			}
		}

		// A QR code that fails validation sends the user to an error page with no application
		// created; a missing or blank code skips the check.
		if (!string.IsNullOrWhiteSpace(QrCode))
		{
			var isValid = await ApplicationProvider.IsValidQrCode(QrCode, CancellationToken.None);

			if (!isValid)
			{
				NavigationManager.NavigateTo("/errors/unknown_qr_code");
				return;
			}
		}

		// The QR code is passed through even when null, so links without one still create an
		// application.
		var newApplicationId = await ApplicationProvider.NewApplicationV2(applicationV2, QrCode, CancellationToken.None);
		
		var prequalFeatureFlag = await SystemProvider.GetFeatureFlag(SystemFlag.UnifiedPrequal);

		if (!StartSection.HasValue)
		{
			StartSection = (int)ApplicationStartSection.Default;
		}

		// A prequal link falls back to the Default start while the UnifiedPrequal flag is off, so
		// old links still open an application.
		if ((ApplicationStartSection)StartSection is ApplicationStartSection.Prequal)
		{
			StartSection = !prequalFeatureFlag ? (int)ApplicationStartSection.Default : StartSection; // send them to the default app in this case since they were using prequal link, but the flag is no longer on
		}

		Navigation.OpenApplication(newApplicationId, (ApplicationStartSection)StartSection);

		await base.OnInitializedAsync();
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<LoadingSpinner>(0);
		builder.CloseComponent();
	}
}
