/*
 * Ways loan funds are paid out. InStore = 0 is the default for an unset value.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration;

public enum DisbursementType
{
    InStore = 0,
    ACH = 1,
    Card = 2,
    DirectPaymentToPartner = 3,
    Cash = 4
}
