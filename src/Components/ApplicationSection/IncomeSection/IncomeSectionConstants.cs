/*
 * Holds fixed income-section limits: the number standing for a month's last day and the top pay
 * amount.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;
public class IncomeSectionConstants
{
    public const uint LastDayNumber = 99;

    /// <summary>
    /// Largest accepted pay amount: 99,999.99.
    /// </summary>
    public const decimal MaxPaymentAmount = 99999.99m;
}
