/*
 * Carries the borrower's answer; null means no answer has been given.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;

public class LoanApplicationLinkSectionData
{
	public bool? LoanApplicationLink { get; set; }
}
