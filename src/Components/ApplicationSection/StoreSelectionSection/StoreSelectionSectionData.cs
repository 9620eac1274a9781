/*
 * Selected state and store ids, both nullable, shared by the component, mapper and validator.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;

public class StoreSelectionSectionData
{
    public uint? LocationStateId { get; set; }

    public uint? LocationStoreId { get; set; }
}
