/*
 * Payment card networks. None = 0 is the default for an unset card.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration;

public enum CardType
{
    None = 0,
    MasterCard = 1,
    Visa = 2,
    AMEX = 3,
    Discover = 4
}
