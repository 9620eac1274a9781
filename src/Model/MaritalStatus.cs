/*
 * Marital status choices numbered from 1. An unset field holds 0, which names no member.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum MaritalStatus
{
    Married = 1,
    Unmarried = 2,
    Separated = 3,
    RegisteredDomesticPartner = 4
}
