/*
 * Two variants of a monthly pay schedule. SameDay = 0 is the default when unset.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum MonthlyPayFrequencyType  
{
    SameDay = 0,
    SameWeek = 1
}
