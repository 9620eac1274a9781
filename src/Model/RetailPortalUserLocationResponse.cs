/*
 * Wraps a count and an array of user locations, plus an error message that may be null.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class RetailPortalUserLocationResponse
{
    public int Count { get; set; }
    public RetailPortalUserLocations[] Items { get; set; }
    public string? ErrorMessage { get; set; }
}
