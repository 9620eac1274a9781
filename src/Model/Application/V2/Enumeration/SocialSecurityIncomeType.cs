/*
 * Kinds of social security income. Disability = 0 is the only member, so it is also the default.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration;

public enum SocialSecurityIncomeType
{
    Disability = 0
}
