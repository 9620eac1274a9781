namespace Zenlaria.Shared.Api.Models.CardProcessing.Tunl;

/// <summary>
/// Asks for the Tunl card iframe; PostUrl is where the form posts back.
/// </summary>
public class TunlApiRequest
{
    public string PreferredProcessor { get; set; }
    public string PreferredFunding { get; set; }
    public string PostUrl { get; set; }
    public uint CustomerId { get; set; }
}

/// <summary>
/// The Tunl iframe settings, handed whole to the page script (which opens IframeUrl); Message is
/// "SUCCESS" when usable.
/// </summary>
public class TunlIframeUrlResponse
{
    public string Message { get; set; }
    public string IframeUrl { get; set; }
}

/// <summary>
/// What the Tunl form posts back after adding a card; read with Newtonsoft.Json.
/// </summary>
public class TunlCardAddResponse
{
    public string Phardcode { get; set; }
    public string CardholderName { get; set; }
    public string VaultToken { get; set; }
    public string ExpDate { get; set; }
    public string Account { get; set; }
    public string Card { get; set; }
    public List<TunlAdditionalToken> AdditionalTokens { get; set; }
}

public class TunlAdditionalToken
{
    public string Token { get; set; }
    public TunlTokenResponse FullResponse { get; set; }
}

public class TunlTokenResponse
{
    public bool IsEligibleForDisbursement { get; set; }
    public string RepayCardType { get; set; }
}
