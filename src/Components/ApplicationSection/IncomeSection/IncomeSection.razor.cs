/*
 * Builds the display values for a loan application's income form. It picks whose income record to
 * show, the phone mask and the labels that depend on income type, and it derives booleans that say
 * which pay-schedule fields apply. Every computed property reads the live application on each
 * access, so changes to income type or frequency show on the next render. After the application is
 * updated, OnAfterApplicationUpdate syncs it to the customer and then runs the template scripts
 * for the income section's position.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;

public partial class IncomeSection
{
    [Parameter] public Model.LoanApplication Application { get; set; }
    [CascadingParameter] private SectionNavigationContext NavigationContext { get; set; }
    
    [Inject] private IStringLocalizer<IncomeSectionStrings> StringResource { get; set; }
    [Inject] private TemplateScriptsHelper TemplateScriptsHelper { get; set; }
    [Inject] private LoanApplicationService LoanApplicationService { get; set; }

    private bool isBusy;

    private IncomeSectionConfiguration Configuration => Application.IncomeSection.Configuration;
    /// <summary>
    /// Only a borrower count of exactly 1 uses the main section's data. Any other count, 0
    /// included, reads the coborrower's section, so a count of 2 edits the coborrower's income.
    /// </summary>
    private IncomeSectionData Data => Application.NumberOfBorrowers == 1
        ? Application.IncomeSection.Data
        : Application.CoborrowerApplication.IncomeSection.Data;

    /// <summary>
    /// Only an explicit true selects the US mask. Any other value gets the 24-character open
    /// pattern.
    /// </summary>
    private string MaskPattern => Configuration.UseUsaPhoneFormat == true
        ? "(000) 000-0000"
        : "************************";

    private string NetPayLabel => Data.IncomeType switch
    {
        IncomeType.RegularJob => StringResource["NetPay"],
        IncomeType.SelfEmployed => StringResource["NetPay"],
        IncomeType.SsOrDisability => StringResource["NetBenefit"],
        IncomeType.RetiredOrPension => StringResource["NetBenefit"],
        IncomeType.ChildTaxCredit => StringResource["NetBenefit"],
        IncomeType.Other => StringResource["NetPay"],
        IncomeType.EmploymentInsurance => StringResource["NetBenefit"],
        _ => StringResource["NetPay"]
    };

    /// <summary>
    /// Unlike NetPayLabel, which falls back to "NetPay", an unlisted income type here gives an
    /// empty label.
    /// </summary>
    private string EmployerNameLabel => Data.IncomeType switch
    {
        IncomeType.RegularJob => StringResource["EmployerName"],
        IncomeType.SelfEmployed => StringResource["EmployerName_SelfEmployed"],
        IncomeType.SsOrDisability => StringResource["EmployerName_PreviousOccupation"],
        IncomeType.RetiredOrPension => StringResource["EmployerName_PreviousOccupation"],
        IncomeType.ChildTaxCredit => StringResource["EmployerName_PreviousOccupation"],
        IncomeType.Other => StringResource["EmployerName_PreviousOrCurrentOccupation"],
        IncomeType.EmploymentInsurance => StringResource["EmployerName_PreviousOrCurrentOccupation"],
        _ => string.Empty
    };

    /// <summary>
    /// Bi-weekly pay shares the weekly fields, so both frequencies set this flag.
    /// </summary>
    private bool IsWeekly => Data.Frequency is PayFrequency.Weekly or PayFrequency.BiWeekly;
    private bool IsMonthly => Data.Frequency is PayFrequency.Monthly;
    private bool IsSemiMonthly => Data.Frequency is PayFrequency.SemiMonthly;

    /// <summary>
    /// The same-day or same-week choice counts only when the frequency is monthly. A stored choice
    /// is ignored for other frequencies.
    /// </summary>
    private bool IsMonthlySameDay => IsMonthly && Data.SameDaySameWeek is MonthlyPayFrequencyType.SameDay;

    private bool IsMonthlySameWeek => IsMonthly && Data.SameDaySameWeek is MonthlyPayFrequencyType.SameWeek;

    private void BusyChanged(bool newBusy)
    {
        isBusy = newBusy;
    }

    /// <summary>
    /// The sync is awaited before the scripts run. The token is CancellationToken.None, so the sync
    /// cannot be cancelled from here.
    /// </summary>
    private async Task OnAfterApplicationUpdate()
    {
        await LoanApplicationService.SyncApplicationToCustomer(Application, CancellationToken.None);

        await TemplateScriptsHelper.RunScripts(
            NavigationContext.IsOnLastSection,
            Application.ApplicationId,
            NavigationContext.GetSectionIndex(ApplicationSectionType.Income),
            NavigationContext.Application,
            false
        );
    }
}
