/*
 * Holds the section's display setup: a title and a yes/no option field for the link question.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;

public class LoanApplicationLinkSectionConfiguration
{
	public string? Title { get; set; }
	public ApplicationOptionField<Item<bool>>? LoanApplicationLink { get; set; }
}
