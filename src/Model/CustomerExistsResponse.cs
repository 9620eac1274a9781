/*
 * Reports whether a customer exists and whether they can log in, can register or must call, with a
 * login URL override and mobile profile state.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class CustomerExistsResponse
{
    public bool CanLogin { get; set; }

    public bool CanRegister { get; set; }

    public bool Exists { get; set; }

    public bool MustCall { get; set; }

    public string OverrideLoginURL { get; set; }

    public bool MobileProfileExists { get; set; }

    public bool IsMobileProfileComplete { get; set; }
}
