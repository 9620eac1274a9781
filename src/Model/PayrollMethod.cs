/*
 * How pay is received. DirectDeposit = 0 is the default for an unset field.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum PayrollMethod
{
    DirectDeposit = 0,
    Check = 1
}
