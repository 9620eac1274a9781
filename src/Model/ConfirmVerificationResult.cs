namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

/// <summary>
/// Result of checking a passcode.
/// </summary>
public class ConfirmVerificationResult
{
    /// <summary>
    /// Indicates if the passcode (Otp) is confirmed or not.
    /// </summary>
    public bool IsConfirmed { get; set; }

    /// <summary>
    /// Indicates that an error may have occured attempting to confirm verification.
    /// </summary>
    public bool HasError { get; set; }

    /// <summary>
    /// Error message describing the error.
    /// </summary>
    public string ErrorMessage { get; set; }
}
