namespace Zenlaria.Lms.Api.Enumeration.Loan;

/// <summary>
/// How a loan is funded; the member name goes into the funding fees URL, so names must match the server routes.
/// </summary>
public enum FundingType
{
    Ach,
    Bank,
    BankWire,
    Card,
    Cash,
    Check,
    DepositedCard,
    ExternalCheck,
    FaxOrMail,
    RefinanceFromLoan
}

/// <summary>
/// Kind of a payment method; Undetermined (zero) is sent when none is chosen.
/// </summary>
public enum PaymentType
{
    Undetermined,
    ElectronicType,
    BankAccount,
    DebitCard,
    // The offers, payment and refinance parts name a saved card three ways: one payment type.
    CreditDebitCard = DebitCard,
    Card = DebitCard
}

/// <summary>
/// How the proceeds of a submitted loan are paid out.
/// </summary>
public enum DisbursementType
{
    Check,
    Ach,
    Cash,
    ExternalCheck,
    NoDisbursement
}

/// <summary>
/// Method of a payment made on a loan.
/// </summary>
public enum PaymentMethod
{
    OpenRefinancePayment
}
