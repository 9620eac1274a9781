/*
 * Holds the values entered in the identification step. Every field is nullable except the consent
 * ID array, which stays null until assigned.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;

public class IdentificationSectionData
{
	public string? LocalId { get; set; }
	public uint? IdentificationTypeId { get; set; }
	public string? Number { get; set; }
	public string? IdStateAbbreviation { get; set; }
	public DateTime? IssuedDate { get; set; }
	public DateTime? ExpirationDate { get; set; }
	public uint[] SelectedConsentDocumentIds { get; set; } = null!;
}
