/*
 * Pay schedules without labels. Values match the V2 PayFrequency one for one.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum PayFrequency
{
    Weekly = 0,
    BiWeekly = 1,
    SemiMonthly = 2,
    Monthly = 3
}
