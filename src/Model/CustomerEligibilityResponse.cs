/*
 * Eligibility answer made of a flag and an action string.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class CustomerEligibilityResponse
{
    public bool IsEligible { get; set; }
    public string Action { get; set; }
}
