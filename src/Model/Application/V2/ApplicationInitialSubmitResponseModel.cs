namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2;

/// <summary>
/// The back-end's answer to an initial or pre-qualification submit; the provider also builds one
/// with IsError set when the call fails.
/// </summary>
public class ApplicationInitialSubmitResponseModel
{
    public bool IsError { get; set; }
    public bool IsApproved { get; set; }
    public string ErrorMessage { get; set; }
}
