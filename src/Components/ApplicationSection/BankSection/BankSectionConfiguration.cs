/*
 * Holds the settings for the bank section form: headings, card texts, consent documents and
 * per-field settings whose visibility, required flag and field type decide which bank validation
 * rules apply.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;

public class BankSectionConfiguration
{
    public string Title { get; set; }

    public ApplicationOptionField<EnumOption<AccountType>> AccountType { get; set; }

    /// <summary>
    /// While this field is hidden, the validator checks the bank details regardless of the answer;
    /// while shown, it checks them only after a yes.
    /// </summary>
    public ApplicationOptionField<Item<bool>> HasBankAccount { get; set; }

    public ApplicationField RoutingNumber { get; set; }

    public ApplicationField AccountNumber { get; set; }

    public ApplicationField Name { get; set; }

    public ApplicationField CurrentBalance { get; set; }

    public string ConsentsTitle { get; set; }

    public ApplicationConsent[] ConsentDocuments { get; set; }

    public ApplicationField AccountOpenDate { get; set; }

    public ApplicationField UseInstantVerificationOption { get; set; }
    
    public ApplicationOptionField<Item<bool>> BankAddCards { get; set; }
    
    public string AddCard { get; set; }

    public string CardInformation { get; set; }
}
