namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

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
public enum WeekOfMonth
{
    /// <summary>
    /// None is zero, meaning no week chosen; Last is 5, apart from Fourth, because some months have
    /// only four of a given weekday.
    /// </summary>
    None = 0,
    First = 1,
    Second = 2,
    Third = 3,
    Fourth = 4,
    Last = 5
}
