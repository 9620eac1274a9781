namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The answer of the loan application link section.
/// </summary>
public class LoanApplicationLinkModel
{
    public bool? LoanApplicationLink { get; set; }
}
