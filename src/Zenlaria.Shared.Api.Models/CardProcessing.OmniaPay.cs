using System.Text.Json.Serialization;

namespace Zenlaria.Shared.Api.Models.CardProcessing.OmniaPay;

/// <summary>
/// Asks for the OmniaPay card iframe URL.
/// </summary>
public class OmniaPayApiRequest
{
    public string PreferredProcessor { get; set; }
    public string PreferredFunding { get; set; }
    public uint CustomerId { get; set; }
    public List<string> RefererUrls { get; set; }
}

public class OmniaPayIframeUrlResponse
{
    public string IframeUrl { get; set; }
}

/// <summary>
/// What the OmniaPay iframe posts back after adding a card; read with Newtonsoft.Json.
/// </summary>
public class OmniaPayCardAddResponse
{
    public string Status { get; set; }
    public string Message { get; set; }
    public string CardholderName { get; set; }
    public string ExpirationDate { get; set; }
    public string Last4 { get; set; }
    public List<OmniaPayCardToken> Tokens { get; set; }
}

public class OmniaPayCardToken
{
    public string Token { get; set; }
    public string CardType { get; set; }
    public bool IsEligibleForDisbursement { get; set; }
}

/// <summary>
/// The token the Finix form returns (OmniaPay cards and banks); read with System.Text.Json.
/// </summary>
public class FinixTokenData
{
    [JsonPropertyName("id")] public string Id { get; set; }
}
