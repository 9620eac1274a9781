namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration.Customer.Employer;

/// <summary>
/// Enumerates the pattern used for a recurring transaction on employer.
/// </summary>
/// <remarks>
/// <para>
/// This enumeration is used to specify the pattern used in determining the date of
/// a recurring transaction (e.g., employer payments) on a specific day of a week,
/// a specific day of a month, etc. For example, if the transaction recurs every week
/// for the last day of the week, the employer pattern recurrence day of week
/// <see cref="MonthlyDayOfWeek"/> is used to specify the first, second, third, fourth,
/// or the last day of the week, and a day of the week on which the required
/// frequency is <see cref="RecurrencePattern.Weekly"/>. For this lookup:
/// </para>
/// <list type="bullet">
/// <item>
/// <term><see cref = "RecurrencePattern.None"/>: Unknown pattern.</term>
/// </item>
/// <item>
/// <term><see cref = "RecurrencePattern.Daily"/>: Recurs each day.</term>
/// </item>
/// <item>
/// <term><see cref = "RecurrencePattern.Weekly"/>: Recurs each week.</term>
/// </item>
/// <item>
/// <term><see cref = "RecurrencePattern.Monthly"/>: Recurs each month.</term>
/// </item>
/// </list>
/// </remarks>
public enum RecurrencePattern
{
    /// <summary>
    /// None is zero, an unknown pattern. Monthly pairs with MonthlyDayOfWeek to pick, for example,
    /// the last Friday of each month; Weekly and Daily need no week-of-month value.
    /// </summary>
    None = 0,
    Daily = 1,
    Weekly = 2,
    Monthly = 3
}
