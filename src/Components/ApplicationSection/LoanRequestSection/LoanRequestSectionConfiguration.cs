/*
 * Describes how the loan request section is set up: a title, a purpose option field, an amount
 * field, and an optional consent heading and consent documents.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;

public class LoanRequestSectionConfiguration
{
	public string? Title { get; set; }
	public ApplicationOptionField<OptionItem>? PurposeOfLoan { get; set; }
	public ApplicationField? AmountRequested { get; set; }

	public string? ConsentsTitle { get; set; }
    public ApplicationConsent[]? ConsentDocuments { get; set; }
}
