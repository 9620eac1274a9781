using System;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;

/// <summary>
/// One income entry as entered on the form; several may exist, told apart by LocalId.
/// </summary>
public class IncomeSectionData
{
    /// <summary>
    /// This is for referring to a specific income item. Do not confuse with IncomeId.
    /// </summary>
    public string LocalId { get; set; }

    public IncomeType? IncomeType { get; set; }

    public string EmployerName { get; set; }

    public string EmployerPhone { get; set; }

    public decimal? PayAmount { get; set; }

    public decimal? NetPayAmount { get; set; }

    public PayFrequency? Frequency { get; set; }

    #region Pay frequency sub-scenarios

    // These fields are intended to correspond directly to the form input fields.
    public MonthlyPayFrequencyType? SameDaySameWeek { get; set; }
    /// <summary>
    /// Week and weekday are used together for schedules given as a week of the month.
    /// </summary>
    public WeekOfMonth? WeekOfMonth { get; set; }
    public DayOfWeek? DayOfWeek { get; set; }
    public uint? DayOfMonth1 { get; set; }
    /// <summary>
    /// Second payday, used only by semi-monthly schedules.
    /// </summary>
    public uint? DayOfMonth2 { get; set; }

    // We use these fields to store validations responses.

    public bool PayFrequencyOK { get; set; }
    /// <summary>
    /// Validation results are stored here so the form can show them without running validation
    /// again.
    /// </summary>
    public bool LastPayDateOK { get; set; }

    /// <summary>
    /// True when validation has run to completion. (It may have already been run once to completion.)
    /// </summary>
    public bool ValidatePayFrequencyDataHasRun { get; set; }
    /// <summary>
    /// Set when the monthly payday is the last day of the month instead of a fixed day.
    /// </summary>
    public bool IsMonthlyLastDay { get; set; }
    public bool IsDayOfMonth2Lastday { get; set; }

    #endregion

    public DateTime? StartDate { get; set; }

    public DateTime? LastPayDate { get; set; }

    public PayrollMethod? PayrollMethod { get; set; }

    public IncomeType? OtherSourceType { get; set; }

    public decimal? OtherSourceAmount { get; set; }

    /// <summary>
    /// Ids of the consent documents the applicant chose from the section's consent list.
    /// </summary>
    public uint[] SelectedConsentDocumentIds { get; set; }
}
