/*
 * Code-behind for the identification step of a loan application. On start it copies the ID type,
 * number and issuing state from submitted pre-qualification data, then locks each of those inputs
 * that arrived filled. The Disable properties combine those locks with the busy state, which a
 * child component reports through BusyChanged. After each application update it reruns the
 * template scripts for this section.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;

public partial class IdentificationSection
{
	private bool isBusy;
	/// <summary>
	/// These flags are set only in OnInitializedAsync and never cleared, so an input filled by
	/// pre-qualification stays locked for the component's life.
	/// </summary>
	private bool hasIdentificationTypeIdFromPrequal;
	private bool hasNumberFromPrequal;
	private bool hasStateAbbreviationFromPrequal;

	[Parameter]
	public Model.LoanApplication Application { get; set; } = null!;

	[CascadingParameter]
	private SectionNavigationContext NavigationContext { get; set; } = null!;

	[Inject]
	private TemplateScriptsHelper TemplateScriptsHelper { get; set; } = null!;

	private IdentificationSectionConfiguration Configuration => Application.IdentificationSection.Configuration;

	/// <summary>
	/// With exactly one borrower this reads the primary borrower's data; any other count, such as
	/// 2, reads the co-borrower's data, while Configuration always comes from the primary section.
	/// </summary>
	private IdentificationSectionData Data => Application.NumberOfBorrowers == 1 ? Application.IdentificationSection.Data : Application.CoborrowerApplication.IdentificationSection.Data;

	private bool DisableIdentificationTypeId => isBusy || hasIdentificationTypeIdFromPrequal;

	private bool DisableNumber => isBusy || hasNumberFromPrequal;

	private bool DisableStateAbbreviation => isBusy || hasStateAbbreviationFromPrequal;

	protected override async Task OnInitializedAsync()
	{
		// The copy overwrites any values already in Data, even with nulls. A field is locked only
		// when the copied value is present or non-blank, so an empty pre-qualification value
		// leaves that input editable.
		if (Application.PreQualificationSection.Data.HasBeenSubmitted)
		{
			Data.IdentificationTypeId = Application.PreQualificationSection.Data.IdentificationTypeId;
			Data.Number = Application.PreQualificationSection.Data.Number;
			Data.IdStateAbbreviation = Application.PreQualificationSection.Data.IdStateAbbreviation;

			hasIdentificationTypeIdFromPrequal = Data.IdentificationTypeId.HasValue;
			hasNumberFromPrequal = !string.IsNullOrWhiteSpace(Data.Number);
			hasStateAbbreviationFromPrequal = !string.IsNullOrWhiteSpace(Data.IdStateAbbreviation);
		}
	}

	private void BusyChanged(bool newBusy)
	{
		// Setting this to true disables all three inputs through the Disable properties.
		isBusy = newBusy;
	}

	private async Task OnAfterApplicationUpdate()
	{
		await TemplateScriptsHelper.RunScripts(NavigationContext.IsOnLastSection, Application.ApplicationId, NavigationContext.GetSectionIndex(ApplicationSectionType.Identification), NavigationContext.Application);
	}
}
