namespace Zenlaria.Shared.Api.Models.CardProcessing.Repay;

/// <summary>
/// Asks Repay for a checkout form id.
/// </summary>
public class RepayCheckoutFormIdRequest
{
    public string PaymentMethod { get; set; }
    public string TransactionType { get; set; }
    public string StoreNumber { get; set; }
    public string Environment { get; set; }
    public string MerchantCode { get; set; }
}

public class RepayCheckoutFormIdResponse
{
    public string CheckoutFormId { get; set; }
}

/// <summary>
/// Asks Repay for a one-time URL of a checkout form.
/// </summary>
public class RepayCheckoutFormUrlRequest
{
    public string Amount { get; set; }
    public string CustomerId { get; set; }
    public string TransactionType { get; set; }
    public string MerchantId { get; set; }
    public string StoreNumber { get; set; }
}

public class RepayCheckoutFormUrlResponse
{
    public string Url { get; set; }
}

/// <summary>
/// What the Repay form hands back after saving a card; CardExpiration is MMYY.
/// </summary>
public class RepayData
{
    public RepayPaymentResponseData PaymentReponseData { get; set; }
    public RepayPaymentData PaymentData { get; set; }
}

public class RepayPaymentResponseData
{
    public string Result { get; set; }
    public string PaymentTypeId { get; set; }
    public string NameOnCard { get; set; }
    public RepaySavedPaymentMethod SavedPaymentMethod { get; set; }
}

public class RepaySavedPaymentMethod
{
    public string Token { get; set; }
    public bool IsEligibleForDisbursement { get; set; }
}

public class RepayPaymentData
{
    public string CardLastFour { get; set; }
    public string CardExpiration { get; set; }
}
