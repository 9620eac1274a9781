using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Shared.Api.Models.CardProcessing;

/// <summary>
/// A card to save on the customer's record.
/// </summary>
public class CustomerCardRequest
{
    public uint? CustomerCardId { get; set; }
    public CardType CardType { get; set; }
    public string CardHolderName { get; set; }
    public string LastFourCardNumber { get; set; }
    public int ExpireMonth { get; set; }
    public int ExpireYear { get; set; }
    public string CCV { get; set; }
    public string CardReference { get; set; }
    public string SecondaryToken { get; set; }
    public string PreferredCardProcessor { get; set; }
    public string PreferredFundingProcessor { get; set; }
    public bool IsEligibleForDisbursement { get; set; }
    public bool Status { get; set; }
}

/// <summary>
/// Result of saving a card; PaymentId is the saved card's id.
/// </summary>
public class CustomerCardResponse
{
    public bool Success { get; set; }
    public uint PaymentId { get; set; }
}
