/*
 * Standing of a customer record, numbered without gaps from None = 0 through Prospect = 18, so
 * every integer in that range names a member.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration.Customer;

public enum CustomerStatus
{
    None = 0,
    Good = 1,
    Bankrupt = 2,
    Bad = 3,
    Declined = 4,
    Legal = 5,
    Inactive = 6,
    Deceased = 7,
    PendingActivation = 8,
    NotLicensed = 9,
    DoneBorrowing = 10,
    HomeOfficeCollections = 11,
    PaymentPlan = 12,
    DebtConsolidation = 13,
    Merged = 14,
    Sold = 15,
    ActiveMilitary = 16,
    DataVerify = 17,
    Prospect = 18
}
