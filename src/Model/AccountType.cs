/*
 * Bank account kinds, numbered from 1, so no member has the value 0.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum AccountType
{
    Checking = 1,
    Savings = 2
}
