/*
 * Code-behind for the loan application link section. It reads its configuration and data from the
 * bound Application and tracks a busy flag that child controls raise through BusyChanged. After
 * each application update it reruns the template scripts for this section's position in the
 * navigation.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Microsoft.Extensions.Localization;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;

public partial class LoanApplicationLinkSection : ComponentBase
{
	
	private bool isBusy=false;

	[Parameter]
	public Model.LoanApplication? Application { get; set; }

	[CascadingParameter]
	private SectionNavigationContext NavigationContext { get; set; } = default!;

    [Inject]
    private TemplateScriptsHelper TemplateScriptsHelper { get; set; } = default!;

    [Inject]
    private IStringLocalizer<LoanApplicationLinkSectionStrings> LoanAppLinkStrings { get; set; } = default!;

    private LoanApplicationLinkSectionConfiguration Configuration => Application!.LoanApplicationLinkSection.Configuration;
	/// <summary>
	/// With exactly one borrower the primary section data is used; any other count, including zero,
	/// reads the co-borrower application's section data instead.
	/// </summary>
	private LoanApplicationLinkSectionData? Data => Application!.NumberOfBorrowers == 1 ? Application!.LoanApplicationLinkSection.Data : Application!.CoborrowerApplication.LoanApplicationLinkSection.Data;

	

	private void BusyChanged(bool newBusy)
	{
		isBusy = newBusy;
	}

    private async Task OnAfterApplicationUpdate(Model.ApplicationSectionDetails applicationSectionDetails)
    {
        // The section index is looked up by the LoanApplicationLink section type, and false is
        // passed as the final argument.
        await TemplateScriptsHelper.RunScripts(
            NavigationContext.IsOnLastSection,
            Application!.ApplicationId,
            NavigationContext.GetSectionIndex(Model.ApplicationSectionType.LoanApplicationLink),
            NavigationContext.Application,
            false);
    }
}
