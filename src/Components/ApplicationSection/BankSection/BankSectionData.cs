/*
 * Holds the applicant's entries for the bank section, which the validator checks against the
 * section configuration taken from the validation context.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;

public class BankSectionData
{
    public string LocalId { get; set; }

    public bool? HasBankAccount { get; set; }

    public string RoutingNumber { get; set; }

    public string AccountNumber { get; set; }
    
    public AccountType? AccountType { get; set; } = Model.AccountType.Checking;

    public string Name { get; set; }

    public decimal? CurrentBalance { get; set; }

    /// <summary>
    /// While true, the routing number rule fails with the lookup-failed message.
    /// </summary>
    public bool BankNameLookupFailed { get; set; }

    public uint[] SelectedConsentDocumentIds { get; set; }

    public DateTime? AccountOpenDate { get; set; }
    
    public bool? BankAddCards { get; set; }
    
    public string BankTokenId { get; set; }
}
