/*
 * Reports a phone check outcome as a flag, an error code and a message.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class PhoneVerifyResponse
{
    public bool Result { get; set; }
    public int ErrorCode { get; set; }
    public string Message { get; set; }
}
