/*
 * Validates the bank section data against the section configuration pulled from the validation
 * context. The bank detail rules run only when the has-account question is hidden or answered yes,
 * while a separate group requires the add-cards answer whenever that field is marked required.
 * Routing number, account number and account type use BankRequired, which makes them required as
 * soon as any of the three is filled; name, open date and balance follow only their own required
 * flag. Messages come from the localized bank section strings.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;

public class BankSectionDataValidator : AbstractValidator<BankSectionData>
{
    public BankSectionDataValidator(IStringLocalizer<BankSectionStrings> bankSectionResource)
    {
        When(
            (data, context) =>
                {
                    var configuration = context.GetConfigurationFromContext<BankSectionData, BankSectionConfiguration>();
                    
                    // Reduces to hidden, or answered true. Example: with the question shown and
                    // answered false or left null, every rule in this block is skipped, so entered
                    // bank details go unchecked.
                    return !configuration.HasBankAccount.IsVisible
                           || (configuration.HasBankAccount.IsVisible
                               && data.HasBankAccount is true);
                },
            () =>
                {
                    // Checked in this order: required, exactly 9 characters, bank name lookup not
                    // flagged as failed, then digits only.
                    RuleFor(data => data.RoutingNumber)
                       .BankRequired(configuration => configuration.RoutingNumber)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.RoutingNumberRequired))
                       .Length(9)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.RoutingNumber9Digits))
                       .RoutingNumberLookupSuceeded()
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.RoutingNumberLookupFailed))
                       .OnlyNumbers();

                    RuleFor(data => data.AccountNumber)
                       .BankRequired(configuration => configuration.AccountNumber)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.AccountNumberRequired))
                       .OnlyNumbers();

                    RuleFor(data => data.AccountType)
                       .BankRequired(configuration => configuration.AccountType)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.AccountTypeRequired));

                    // Unlike the three fields above, this and the next two depend only on their
                    // own required flag, not on whether other bank fields are filled.
                    RuleFor(data => data.Name)
                       .HasValueWhenApplicationFieldRequired((BankSectionConfiguration configuration) => configuration.Name)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.BankNameRequired));

                    // Must be strictly before today's date as read when the validator is built, so
                    // an account opened today fails.
                    RuleFor(data => data.AccountOpenDate)
                       .HasValueWhenApplicationFieldRequired((BankSectionConfiguration configuration) => configuration.AccountOpenDate)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.AccountOpenDateRequired))
                       .LessThan(DateTime.Now.Date)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.AccountOpenDateInPast));

                    RuleFor(data => data.CurrentBalance)
                       .HasValueWhenApplicationFieldRequired((BankSectionConfiguration configuration) => configuration.CurrentBalance)
                       .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.CurrentBalanceRequired));
                    
                    // Demands a selection only when consent documents are configured; the helper
                    // takes the resource and key directly instead of a chained message.
                    RuleFor(data => data.SelectedConsentDocumentIds)
                       .RequireSelectedDocumentWhenConfigured((BankSectionConfiguration configuration) => configuration.ConsentDocuments,
                            bankSectionResource, nameof(BankSectionStrings.ConsentsRequired));
                });
        
        // Not nested in the has-account condition, so it applies even to an applicant who says
        // they have no bank account.
        When(
            (data, context) => context.GetConfigurationFromContext<BankSectionData, BankSectionConfiguration>().BankAddCards.IsRequired,
            () =>
            {
                // Null counts as false, so only an explicit yes passes.
                RuleFor(data => data.BankAddCards)
                    .Must((data, val) => data.BankAddCards ?? false)
                    .WithResourceMessage(bankSectionResource, nameof(BankSectionStrings.AddCardRequired));
            });
    }
}

public static class BankSectionDataValidatorExtensions
{
    /// <summary>
    /// Makes each of routing number, account number and account type required once any one of them
    /// is filled, even when the configuration marks it optional.
    /// </summary>
    public static IRuleBuilderOptions<BankSectionData, TProperty> BankRequired<TProperty>(
        this IRuleBuilder<BankSectionData, TProperty> rule, Func<BankSectionConfiguration, ApplicationField> configurationFieldFactory)
    {
        return rule.Must((data, value, context) =>
        {
            var configuration = context.GetConfigurationFromContext<BankSectionData, BankSectionConfiguration>();
            // AccountType defaults to Checking, so this is true for new data unless AccountType
            // has been cleared to null.
            var isAnyBankFieldProvided = !string.IsNullOrEmpty(data.AccountNumber) ||
                                        !string.IsNullOrEmpty(data.RoutingNumber) ||
                                        data.AccountType.HasValue;

            var field = configurationFieldFactory(configuration);
            
            // Example: optional field, both numbers empty and AccountType null passes without
            // looking at the value.
            if (!field.IsRequired && !isAnyBankFieldProvided)
            {
                return true;
            }

            if (field.FieldType == ApplicationFieldType.BankType
                && !field.IsRequired
                && value == null) //ignore ACH type since once another bank field is provided then all become required
            {
                return true;
            }
            
            if (value == null)
            {
                return false;
            }

            // Non-string values pass once non-null; a string of only spaces fails here, although
            // the IsNullOrEmpty checks above counted it as provided.
            return value is not string || !string.IsNullOrWhiteSpace(value as string);
        });
    }
    
    public static IRuleBuilderOptions<BankSectionData, string> RoutingNumberLookupSuceeded(
        this IRuleBuilder<BankSectionData, string> rule)
    {
        // Ignores the routing number itself and reads only the BankNameLookupFailed flag on the
        // data.
        return rule.Must((data, routingNumber) => !data.BankNameLookupFailed);
    }
}
