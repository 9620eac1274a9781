/*
 * Holds the array of stores offered for selection, each as a Store.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;
public class SelectableStoreResult
{
	public Store[] SelectableStores { get; set; }
}
