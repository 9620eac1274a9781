/*
 * Wraps a count and a list of partners, plus an error message that may be null.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class RetailPortalPartnerResponse
{
    public int Count { get; set; }
    public List<RetailPortalPartner> Items { get; set; }
    public string? ErrorMessage { get; set; }
}
