/*
 * Holds the settings for one loan application setup: per-section visibility and field rules,
 * language override, phone format, borrower cap, password rules, bank data provider and a text
 * messaging flag.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationConfiguration
{
    public ApplicationSectionConfiguration[] ApplicationSectionConfigurationModels { get; set; }

    public bool IsTextMessagingEnabled { get; set; }

    public string ForceLanguage { get; set; }

    public bool UseUsaPhoneFormat { get; set; }

    public string LoanApplicationConfigurationId { get; set; }

    public int MaximumNumberOfBorrowers { get; set; }

    public int PasswordMinLength { get; set; }

    public bool PasswordDigitRequired { get; set; }

    public bool PasswordSpecialRequired { get; set; }

    public IntegratedBankDataProvider BankDataProvider { get; set; }

    public bool IsOmniaPayAch { get; set; }
}
