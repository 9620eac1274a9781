namespace Zenlaria.Shared.Api.Models.Bank;

/// <summary>
/// A tokenized bank account; AccountType is e.g. "PERSONAL_CHECKING".
/// </summary>
public class BankTokenResponse
{
    public string MaskedAccountNumber { get; set; }
    public string AccountType { get; set; }
    public string RoutingNumber { get; set; }
    public string VaultToken { get; set; }
}
