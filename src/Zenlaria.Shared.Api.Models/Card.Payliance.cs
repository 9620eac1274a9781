namespace Zenlaria.Shared.Api.Models.Card.Payliance;

/// <summary>
/// Settings handed to the Payliance iframe script.
/// </summary>
public class Config
{
    public string UserName { get; set; }
    public string AccessKey { get; set; }
    public string TimeStamp { get; set; }
    public string OriginUrl { get; set; }
    public string AuthenticationKey { get; set; }
    public string SourceUrl { get; set; }
    public string ContainerId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public uint CustomerId { get; set; }
}

/// <summary>
/// Data the back end signs for the Payliance card header.
/// </summary>
public class CardHeaderSignatureRequest
{
    public string PreferredProcessor { get; set; }
    public string TimeStamp { get; set; }
    public string Data { get; set; }
}

/// <summary>
/// A card tokenized by Payliance; ExpirationDate is MMYY. Read with System.Text.Json.
/// </summary>
public class TokenizeResponse
{
    public string CardId { get; set; }
    public string CardType { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string CardLastFour { get; set; }
    public string ExpirationDate { get; set; }
}
