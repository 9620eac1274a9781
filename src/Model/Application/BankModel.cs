/*
 * Holds settable values with no logic; the two plain bool flags read false when never set.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The borrower's bank account, as the bank section enters it.
/// </summary>
public class BankModel
{
    public string LocalId { get; set; }
    public string Name { get; set; }
    public string RoutingNumber { get; set; }
    public string AccountNumber { get; set; }
    public string BankTokenId { get; set; }
    public bool IsPrimary { get; set; }
    public bool DoYouHaveBankAccount { get; set; }
    /// <summary>
    /// Null means no balance was given, which is distinct from a zero balance.
    /// </summary>
    public decimal? CurrentBalance { get; set; }
    public AccountType? Type { get; set; }
    public DateTime? AccountOpenDate { get; set; }
    /// <summary>
    /// Has three states: null when unanswered, otherwise true or false.
    /// </summary>
    public bool? BankAddCards { get; set; }
}
