/*
 * Code-behind for the loan request section. On initialization it copies the purpose and the
 * requested amount from a submitted pre-qualification into the section data, and locks each field
 * that received a value. It also exposes configuration, data and a busy flag, and reruns the
 * template scripts after each update.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.Api.Enumeration;
using Telerik.Blazor;
using System;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;

public partial class LoanRequestSection : ComponentBase
{
	private bool isBusy=false;

	/// <summary>
	/// Set only in OnInitializedAsync and never reset here; when true they make the matching
	/// Disable property true regardless of isBusy.
	/// </summary>
	private bool hasPurposeOfLoanFromPreQual = false;
	private bool hasLoanRequestAmountFromPreQual = false;

	[Parameter]
	public Model.LoanApplication? Application { get; set; }

	[CascadingParameter]
	private SectionNavigationContext NavigationContext { get; set; } = default!;

    [Inject]
    private TemplateScriptsHelper TemplateScriptsHelper { get; set; } = default!;

    private LoanRequestSectionConfiguration Configuration => Application!.LoanRequestSection.Configuration;
	private LoanRequestSectionData? Data => Application!.NumberOfBorrowers == 1 ? Application!.LoanRequestSection.Data : Application!.CoborrowerApplication.LoanRequestSection.Data;

	private bool DisablePurposeOfLoan => isBusy || hasPurposeOfLoanFromPreQual;
	private bool DisableLoanRequestAmount => isBusy || hasLoanRequestAmountFromPreQual;

    protected override async Task OnInitializedAsync()
	{
		if(Application!.PreQualificationSection.Data.HasBeenSubmitted)
		{
			// Overwrites existing section values, even with null. For example, a pre-qualification
			// with purpose 3 and no amount sets PurposeOfLoanId to 3, clears AmountRequested, and
			// disables only the purpose field.
			Data!.PurposeOfLoanId = Application!.PreQualificationSection.Data.PurposeOfLoanId;
			Data.AmountRequested = Application!.PreQualificationSection.Data.RequiredLoanAmount;

			hasPurposeOfLoanFromPreQual = Data.PurposeOfLoanId.HasValue;
			hasLoanRequestAmountFromPreQual = Data.AmountRequested.HasValue;

		}

		return;
	}

	private void BusyChanged(bool newBusy)
	{
		isBusy = newBusy;
	}

	private async Task OnAfterApplicationUpdate()
	{
		await TemplateScriptsHelper.RunScripts(
			NavigationContext.IsOnLastSection,
			Application!.ApplicationId,
			NavigationContext.GetSectionIndex(Model.ApplicationSectionType.LoanRequest),
			NavigationContext.Application,
			false); 
	}
}
