namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration.Customer.Employer;

/// <summary>
/// Enumerates the week of the month for including in a monthly recurrence payment.
/// </summary>
/// <remarks>
/// <para>
/// This enumeration is used to specify the week of the month (first, second, third,
/// fourth, or last) used in determining the date of a recurring transaction (e.g.,
/// draft) for a determined week day in a given month.
/// </para>
/// </remarks>
public enum MonthlyDayOfWeek
{
    /// <summary>
    /// Same values as WeekOfMonth; despite the name each value is a week of the month, not a day.
    /// None is zero, and Last is separate from Fourth because some months have only four of a
    /// weekday.
    /// </summary>
    None = 0,
    First = 1,
    Second = 2,
    Third = 3,
    Fourth = 4,
    Last = 5
}
