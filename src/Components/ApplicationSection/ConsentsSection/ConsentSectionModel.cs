/*
 * Pairs a section title with the consent documents listed under it.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.ConsentsSection
{
	public class ConsentSectionModel
	{
		public string Title { get; set; }
		public PrintChainConsentDocumentModel[] Documents { get; set; }
	}
}
