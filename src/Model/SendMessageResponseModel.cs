/*
 * Reports whether a send succeeded, with an error code and an error message.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class SendMessageResponseModel
{
    public bool Result { get; set; }
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
}
