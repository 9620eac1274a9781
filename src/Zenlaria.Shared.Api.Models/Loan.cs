namespace Zenlaria.Shared.Api.Models.Loan;

/// <summary>
/// The fee of a funding method for a loan amount.
/// </summary>
public class FundingMethodFeeModel
{
    public FundingMethod Method { get; set; }
    public decimal FeeAmount { get; set; }
}

/// <summary>
/// Funding method a fee applies to; bank transfer is the delayed one.
/// </summary>
public enum FundingMethod
{
    BankTransfer
}
