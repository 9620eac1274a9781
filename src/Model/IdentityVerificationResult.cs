/*
 * Outcomes of an identity check. None = 0 is the default before any result is set.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum IdentityVerificationResult
{
    None = 0,
    Approve = 1,
    Decline = 2,
    Error = 3
}
