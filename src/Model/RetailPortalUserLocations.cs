/*
 * One location entry: its id, name, state id, phone and identified store id.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class RetailPortalUserLocations
{
    public uint LocationId { get; set; }
    public string Name { get; set; }
    public int StateId { get; set; }
    public string Phone { get; set; }
    public int IdentifiedStoreId { get; set; }
}
