/*
 * Action to take for an existing customer, with an optional login URL override and mobile profile
 * flags.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class CustomerExistActionDetails
{
    public CustomerExistsAction Action { get; set; }

    public string OverrideLoginURL { get; set; }

    public bool MobileProfileExists { get; set; }

    public bool IsMobileProfileComplete { get; set; }
}
