/*
 * Builds the bank section's field configuration, copies the section's form data into an
 * application model, and reads it back. LoadConfiguration asks the loading helper for each field,
 * keyed by ApplicationFieldType, with yes/no answers for the two option fields. MapToApplication
 * clears the bank, leaves it untouched, or replaces it. When numberOfBorrowers is above one it
 * writes to the first co-borrower instead of the application. MapToSection turns a model's bank
 * back into section data. For signed-in users whose kind is not Token, it forces the add-cards
 * answer to true.
 */
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;

public class BankSectionMapper
{
    private readonly SystemProvider _systemProvider;
    private readonly SessionContext _sessionContext;

    public BankSectionMapper(SystemProvider systemProvider,SessionContext sessionContext)
    {
        _systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
        _sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
    }

    public async Task<BankSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
    {
        // Each option field gets its own array of localized Yes and No items, holding the values
        // true and false.
        Item< bool>[] DoYouHaveBankAccountItems = [
            new Item<bool>{ Name = helper.ResourceString("Yes"), Value = true },
            new Item<bool>{ Name = helper.ResourceString("No"), Value = false }
        ];
        
        Item< bool>[] BankAddCardItems = [
            new Item<bool>{ Name = helper.ResourceString("Yes"), Value = true },
            new Item<bool>{ Name = helper.ResourceString("No"), Value = false }
        ];
        
        
        var configuration = new BankSectionConfiguration
        {
            Title = helper.Title,
            HasBankAccount = helper.CreateOptionField(ApplicationFieldType.DoYouHaveBankAccount,DoYouHaveBankAccountItems),
            AccountType = helper.CreateOptionEnumField<AccountType>(ApplicationFieldType.BankType,"AccountType"),
            AccountNumber = helper.CreateField(ApplicationFieldType.AccountNumber),
            RoutingNumber = helper.CreateField(ApplicationFieldType.RoutingNumber),
            Name = helper.CreateField(ApplicationFieldType.BankName),
            AccountOpenDate = helper.CreateField(ApplicationFieldType.AccountOpenDate),
            CurrentBalance = helper.CreateField(ApplicationFieldType.BankBalance,"CurrentBalance"),
            UseInstantVerificationOption = helper.CreateField(ApplicationFieldType.BankInstantVerficationOption,"ConnectBank"),
            CardInformation = helper.CardInformation,
            AddCard = helper.AddCard,
            BankAddCards = helper.CreateOptionField(ApplicationFieldType.BankAddCards, BankAddCardItems),
            ConsentsTitle = helper.ConsentsHeading,
            ConsentDocuments = helper.CreateConsents()
        };

        return configuration;
    }

    /// <summary>
    /// When numberOfBorrowers is above one, the bank is written to Coborrowers[0], so that list
    /// must hold at least one entry.
    /// </summary>
    public void MapToApplication(ApplicationModel application, BankSectionConfiguration configuration, BankSectionData data, int numberOfBorrowers = 1)
    {
        // A missing or "No" answer clears the bank only while the question is shown; if it is
        // hidden, the checks below decide.
        if (configuration.HasBankAccount.IsVisible)
        {
            // A null answer counts as "No". For example, with two borrowers and no answer,
            // Coborrowers[0].Bank becomes null and nothing else is mapped.
            if (!data.HasBankAccount.HasValue || (data.HasBankAccount.HasValue && !data.HasBankAccount.Value))
            {
                if (numberOfBorrowers > 1)
                {
                    application.Coborrowers[0].Bank = null;
                    return;
                }
                application.Bank = null;
                return;
            }
        }

        // With no account number, no routing number and no account type, the method returns and
        // keeps any bank already on the model. If a type alone is set, a bank with empty numbers
        // is still built.
        if (string.IsNullOrEmpty(data.AccountNumber) && string.IsNullOrEmpty(data.RoutingNumber))
        {
            if (!data.AccountType.HasValue)
            {
                return;
            }
        }
        
        // Every new bank is marked primary, and the answer to whether the user has a bank account
        // is not copied from the data here.
        var bank = new BankModel
        {
            LocalId = data.LocalId,
            IsPrimary = true,
            RoutingNumber = data.RoutingNumber,
            AccountNumber = data.AccountNumber,
            CurrentBalance = data.CurrentBalance,
            Name = data.Name,
            Type = data.AccountType,
            AccountOpenDate = data.AccountOpenDate,
            BankAddCards = data.BankAddCards,
            BankTokenId = data.BankTokenId
        };
        // An account with no chosen type is saved as Checking.
        if (!bank.Type.HasValue)
        {
            bank.Type = AccountType.Checking;
        }

        if (bank != null)
        {
            // The bank is marked as answered "Yes", so MapToSection shows the question as answered
            // when the section is loaded again.
            bank.DoYouHaveBankAccount = true;
        }
        
        if (numberOfBorrowers > 1 && bank != null)
        {
            application.Coborrowers[0].Bank = bank;
            return;
        }
        
        application.Bank ??= new BankModel();
        // The new bank replaces the whole existing object, so any values it does not copy from the
        // data are lost.
        application.Bank = bank;
        
    }

    /// <summary>
    /// Reads the bank of the model it is given (the co-borrower's section is loaded from the
    /// co-borrower's own model), and returns empty fields when there is none.
    /// </summary>
    public BankSectionData MapToSection(ApplicationModel application)
    {
        // When the model has no bank, every field is null and the section opens empty. Selected
        // consents always start as an empty list and are never restored from the model.
        var data = new BankSectionData
        {
            AccountNumber = application.Bank?.AccountNumber,
            AccountType = application.Bank?.Type,
            CurrentBalance = application.Bank?.CurrentBalance,
            LocalId = application.Bank?.LocalId,
            Name = application.Bank?.Name,
            AccountOpenDate = application.Bank?.AccountOpenDate,
            RoutingNumber = application.Bank?.RoutingNumber,
            SelectedConsentDocumentIds = [],
            BankAddCards = application.Bank?.BankAddCards,
            HasBankAccount = application.Bank?.DoYouHaveBankAccount
        };
        
        // For authenticated users who are not of the Token kind, the add-cards answer becomes
        // true, overriding whatever was saved.
        if(_sessionContext.IsAuthenticated)
            if (_sessionContext.UserKind is not UserKind.Token)
                data.BankAddCards = true;
        

        return data;
    }
    
    
    
}
