using Zenlaria.Lms.Api.Enumeration.Loan;

namespace Zenlaria.Shared.Api.Models.CustomerPortal.Loan;

/// <summary>
/// An existing loan's payoff and next payment.
/// </summary>
public class LoanResponse
{
    public decimal PayoffAmount { get; set; }
    public DateTime NextPaymentDate { get; set; }
    public decimal AmountDue { get; set; }
}

/// <summary>
/// The loan being refinanced.
/// </summary>
public class LoanCard
{
    public uint LoanHeaderId { get; set; }
    public decimal PayoffAmount { get; set; }
}

/// <summary>
/// What must be paid before a loan can be refinanced.
/// </summary>
public class RefinanceEstimate
{
    public decimal PaymentAmountRequiredToRefinance { get; set; }
}

/// <summary>
/// A loan refinanced by the new one, with the payment made on it.
/// </summary>
public class LoanRefinance
{
    public uint HeaderId { get; set; }
    public uint LoanModelId { get; set; }
    public uint StoreId { get; set; }
    public LoanRefinancePayment Payment { get; set; }
}

public class LoanRefinancePayment
{
    public decimal Amount { get; set; }
    public DateTime PaymentDate { get; set; }
    public PaymentMethod PaymentMethod { get; set; }
    public uint BankId { get; set; }
    public uint CardId { get; set; }
}

/// <summary>
/// The chosen offer, submitted for the loan.
/// </summary>
public class ApplicationSubmitRequest
{
    public uint LoanModelId { get; set; }
    public decimal LoanAmount { get; set; }
    public decimal? DrawAmount { get; set; }
    public DisbursementType? DisbursementType { get; set; }
    public uint DisbursementId { get; set; }
    public FundingMethod? FundingMethod { get; set; }
    public bool IsAutoPay { get; set; }
    public uint? PaymentMethodId { get; set; }
    public PaymentType PaymentType { get; set; }
    public List<LoanRefinance> RefinanceData { get; set; }
    public uint[] OptionalFeeIds { get; set; }
}

public class ApplicationSubmitResponse
{
    public string ESignUrl { get; set; }
    public uint LoanHeaderId { get; set; }
}
