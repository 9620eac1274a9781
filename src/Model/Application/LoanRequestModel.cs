namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The amount and purpose asked for in the loan request section.
/// </summary>
public class LoanRequestModel
{
    public decimal? AmountRequested { get; set; }
    public uint? PurposeOfLoanId { get; set; }
}
