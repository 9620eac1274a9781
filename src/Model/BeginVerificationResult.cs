namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class BeginVerificationResult
{
    /// <summary>
    /// Indicates that the customer may be sent a text message (Otp) to verify identity.
    /// </summary>
    public bool NeedsConfirmation { get; set; }

    /// <summary>
    /// Indicates that an error may have occured attempting to send verification.
    /// </summary>
    /// <remarks>
    /// If <c>true</c> the caller should check ErrorMessage to display to the customer.
    /// </remarks>
    public bool HasError { get; set; }

    /// <summary>
    /// Error message describing the error.
    /// </summary>
    public string ErrorMessage { get; set; }
}
