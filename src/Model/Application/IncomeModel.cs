namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The borrower's income and pay schedule. The last-day flags stand for the day value 99 of the
/// income section.
/// </summary>
public class IncomeModel
{
    public IncomeType? SourceType { get; set; }
    public decimal? AfterTaxAmount { get; set; }
    public decimal? NetPayAmount { get; set; }
    public PayFrequency? Frequency { get; set; }
    public MonthlyPayFrequencyType? SameDaySameWeek { get; set; }
    public WeekOfMonth? WeekOfMonth { get; set; }
    public DayOfWeek? DayOfWeek { get; set; }
    public uint? DayOfMonth1 { get; set; }
    public uint? DayOfMonth2 { get; set; }
    public bool? IsMonthlyLastDay { get; set; }
    public bool? IsDayOfMonth2Lastday { get; set; }
    public DateTime? LastPayDate { get; set; }
    public bool? IsDirectDeposit { get; set; }
    public IncomeType? OtherSourceId { get; set; }
    public decimal? OtherAmount { get; set; }
}
