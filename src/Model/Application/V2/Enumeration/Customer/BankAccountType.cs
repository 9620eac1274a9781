/*
 * Kinds of bank account. Unknown = 0 is what an unassigned field of this type holds.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration.Customer;

public enum BankAccountType
{
    Unknown = 0,

    Checking = 1,

    Savings = 2
}
