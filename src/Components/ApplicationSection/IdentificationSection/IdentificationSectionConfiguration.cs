/*
 * Holds the display settings for the identification step: a title, one field definition per input
 * (ID type and state option lists, number, issue and expiry dates) and the consent heading and
 * documents.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;

public class IdentificationSectionConfiguration
{
	public string Title { get; set; } = null!;
	public ApplicationOptionField<OptionItem> IdentificationTypeId { get; set; } = null!;
	public ApplicationField Number { get; set; } = null!;
	public ApplicationOptionField<State> IdState { get; set; } = null!;
	public ApplicationField IssuedDate { get; set; } = null!;
	public ApplicationField ExpirationDate { get; set; } = null!;
	public string ConsentsTitle { get; set; } = null!;
	public ApplicationConsent[] ConsentDocuments { get; set; } = null!;
}
