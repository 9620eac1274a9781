/*
 * Response with a status string, session id, integer score and error description.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class BiocatchGeneralResponse
{
    public string BcStatus { get; set; }
    public string CustomerSessionId { get; set; }
    public int Score { get; set; }

    public string ErrorDescription { get; set; }
}
