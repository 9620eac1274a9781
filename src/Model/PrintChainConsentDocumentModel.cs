/*
 * One consent document for a store and loan model, with its output type, a signing URL and a sign
 * date that may be null.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class PrintChainConsentDocumentModel
{
	public uint Id { get; set; }
	public uint StoreId { get; set; }
	public uint LoanModelId { get; set; }
	public string Name { get; set; }
	public uint OutputType { get; set; }
	public string SigningUrl { get; set; }
	public DateTime? SignDate { get; set; }
}
