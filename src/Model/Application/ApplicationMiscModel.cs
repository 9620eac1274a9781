namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// Fraud-check session values gathered by the BioCatch and Iovation scripts.
/// </summary>
public class ApplicationMiscModel
{
    public string BiocatchSessionId { get; set; }
    public string DeviceBlackbox { get; set; }
}
