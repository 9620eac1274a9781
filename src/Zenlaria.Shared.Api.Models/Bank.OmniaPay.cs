namespace Zenlaria.Shared.Api.Models.Bank.OmniaPay;

/// <summary>
/// The Finix application the bank form is opened for, and whether it is the sandbox.
/// </summary>
public class OmniaPayBankInfo
{
    public string ApplicationId { get; set; }
    public bool IsSandbox { get; set; }
}
