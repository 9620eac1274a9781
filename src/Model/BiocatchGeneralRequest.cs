/*
 * Request made of plain strings: customer, session, application and activity identifiers, plus
 * action, update type, solution and a UUID.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class BiocatchGeneralRequest
{
    public string CustomerId { get; set; }
    public string Action { get; set; }
    public string UpdateType { get; set; }
    public string CustomerSessionId { get; set; }
    public string ActivityType { get; set; }
    public string Uuid { get; set; }
    public string Solution { get; set; }
    public string ApplicationId { get; set; }
}
