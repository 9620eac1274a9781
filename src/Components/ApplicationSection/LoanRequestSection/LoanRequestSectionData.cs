/*
 * Holds the borrower's loan request entries; a null amount or purpose means it has not been
 * provided.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;

public class LoanRequestSectionData
{
	public decimal? AmountRequested { get; set; }
	public uint? PurposeOfLoanId { get; set; }

	public uint[]? SelectedConsentDocumentIds { get; set; }
}
