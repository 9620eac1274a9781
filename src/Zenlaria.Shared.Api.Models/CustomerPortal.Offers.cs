using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.Loan;

namespace Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

/// <summary>
/// A loan model the applicant may choose, with the amounts offered for it.
/// </summary>
public class AvailableLoanModel
{
    public int LoanModelId { get; set; }
    public string LoanModelName { get; set; }
    public LoanClassType LoanClassType { get; set; }
    public LoanAmounts LoanAmounts { get; set; }
    public decimal MinAmount { get; set; }
    public decimal MaxAmount { get; set; }
    public bool IsSinglePayment { get; set; }
    public bool IsSingleOffer { get; set; }
}

/// <summary>
/// Amounts a loan model allows: a list of amounts, or else ranges.
/// </summary>
public class LoanAmounts
{
    public int LoanModelId { get; set; }
    public List<decimal> Amounts { get; set; }
    public List<MinMaxRange> MinMaxRanges { get; set; }
}

public class MinMaxRange
{
    public decimal Minimum { get; set; }
    public decimal Maximum { get; set; }
}

/// <summary>
/// Asks for the estimate of a loan for a model, amount, funding method and optional fees.
/// </summary>
public class LoanEstimateRequest
{
    public Guid ApplicationPublicKey { get; set; }
    public uint LoanModelId { get; set; }
    public decimal LoanAmount { get; set; }
    public CustomerPortal.FundingMethod FundingMethod { get; set; }
    public uint FundingMethodId { get; set; }
    public uint[] OptionalFeeIds { get; set; }
}

/// <summary>
/// The estimate of a loan; PayFrequencyWording ("Monthly", "Bi-Weekly", "Semi-Monthly") is also a text key.
/// </summary>
public class LoanValues
{
    public int LoanModelId { get; set; }
    public decimal Amount { get; set; }
    public decimal FeesAmount { get; set; }
    public decimal PaymentAmount { get; set; }
    public decimal Apr { get; set; }
    public int NumberOfPayments { get; set; }
    public DateTime FirstDueDate { get; set; }
    public DateTime SecondDueDate { get; set; }
    public string PayFrequencyWording { get; set; }
    public bool PreventAutoPay { get; set; }
    public decimal MinimumDrawAmount { get; set; }
    public decimal DrawFeeFlat { get; set; }
    public decimal DrawFeePercent { get; set; }
    public bool IsPrePaidPrincipalSubtract { get; set; }
    public List<LoanFee> FeeSchedule { get; set; }
}

public class LoanFee
{
    public uint FeeId { get; set; }
    public decimal CalculatedAmount { get; set; }
}

/// <summary>
/// A way the loan can be funded; FundingName is a text key.
/// </summary>
public class FundingMethod
{
    public int FundingId { get; set; }
    public FundingType FundingType { get; set; }
    public string FundingName { get; set; }
    public string FundingAccountNumber { get; set; }
    public DateTime? FundingExpirationDate { get; set; }
    public CardType? CardType { get; set; }
    public bool RequireEnrollAutomaticPayments { get; set; }
}

public class FundingMethodResponse
{
    public bool CardSupported { get; set; }
    public List<FundingMethod> FundingMethods { get; set; }
}

/// <summary>
/// Funding method of a loan model at the store; 13 is the instant-or-two-day ACH.
/// </summary>
public class StoreLoanModelFundingMethods
{
    public int FundingMethodId { get; set; }
}

/// <summary>
/// A way to make the loan payments; PaymentName is a text key.
/// </summary>
public class PaymentTypeModel
{
    public int PaymentId { get; set; }
    public PaymentType PaymentType { get; set; }
    public string PaymentName { get; set; }
    public string PaymentAccountNumber { get; set; }
    public DateTime? PaymentExpirationDate { get; set; }
    public CardType? CardType { get; set; }
}

public class AvailablePaymentMethodsRequest
{
    public uint LoanId { get; set; }
    public Guid ApplicationId { get; set; }
}

public class AvailablePaymentMethodsResponse
{
    public bool IsCardPaymentSupported { get; set; }
    public List<PaymentTypeModel> AvailablePaymentMethodList { get; set; }
}
