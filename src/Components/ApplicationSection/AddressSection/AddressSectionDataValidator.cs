/*
 * Declares FluentValidation rules for the address section data. Each rule is gated by the matching
 * field descriptor of an AddressSectionConfiguration, which is fetched from the validation context
 * under the key "SectionConfiguration". Most rules pair a required check and a localized message
 * with a length, pattern or range check. The landlord phone rules are chosen at validation time by
 * the phone-format flag. Ownership uses its own extension because it is a plain enum, not a
 * nullable value.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;

public class AddressSectionDataValidator: AbstractValidator<AddressSectionData>
{
    public AddressSectionDataValidator(IStringLocalizer<AddressSectionStrings> AddressSectionResource)
    {
        RuleFor(data => data.AddressTypeId)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.AddressTypeId, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.AddressTypeRequired));
        
        // Maximum lengths differ per field: 64 for street, city and landlord name, and 48 for the
        // second address line.
        RuleFor(data => data.Address)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.Address, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.AddressRequired))
            .MaximumLength(64);

        RuleFor(data => data.Address2)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.Address2, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.Address2Required))
            .MaximumLength(48);
        
        RuleFor(data => data.City)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.City, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.CityRequired))
            .MaximumLength(64);
        
        RuleFor(data => data.State)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.State, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.StateRequired));
        
        // The anchored pattern accepts three shapes: five digits as in 12345, five digits, a
        // hyphen and four digits as in 12345-6789, or letter-digit-letter, a whitespace, then
        // digit-letter-digit as in A1B 2C3.
        RuleFor(data => data.Zip)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.Zip, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.ZipRequired))
            .Matches(@"^((\d{5}-\d{4})|(\d{5})|([a-zA-Z]\d[a-zA-Z]\s\d[a-zA-Z]\d))$");
        
        // The flag is nullable, so a configuration with UseUsaPhoneFormat null matches neither
        // this block nor the next one. The landlord phone then gets no rules at all, not even the
        // required check.
        WhenUseUsaPhoneFormatIs(true, () =>
        {
            RuleFor(data => data.MortgageLandlordPhone)
                .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.MortgageLandlordPhone, "SectionConfiguration")
                .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.MortgageLandlordPhoneRequired))
                .LengthOrEmpty(10)
                .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.PhoneNumberTenDigits))
                .OnlyNumbers();
        });
        
        WhenUseUsaPhoneFormatIs(false, () =>
        {
            // The looser format allows up to 24 characters made of digits, hyphens, parentheses
            // and whitespace, as set by the pattern passed to Only.
            RuleFor(data => data.MortgageLandlordPhone)
                .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.MortgageLandlordPhone, "SectionConfiguration")
                .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.MortgageLandlordPhoneRequired))
                .MaximumLength(24)
                .Only(@"^[0-9-()\s]*$");
        });

        RuleFor(data => data.MortgageLandlordName)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.MortgageLandlordName, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.MortgageLandlordNameRequired))
            .MaximumLength(64);

        // Passes when the configured field is not required, or when the value is Own or Rent. Any
        // other OwnershipType value fails only when the field is required.
        RuleFor(data => data.Ownership)
            .OwnershipSetIfRequired(configuration => configuration.Ownership)
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.OwnershipRequired));

        RuleFor(data => data.MonthlyPayment)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.MonthlyPayment, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.MonthlyPaymentRequired));

        // The sign check is a separate rule and is not gated by the configuration, so a payment of
        // -1 fails even when the field is optional.
        RuleFor(data => data.MonthlyPayment)
            .GreaterThanOrEqualTo(0m)
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.MonthlyPaymentPositive));

        RuleFor(data => data.LengthYears)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.LengthYears, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.LengthYearsRequired));

        // Months are limited to 0 through 11 because whole years go in LengthYears. For example, 2
        // years and 3 months is stored as LengthYears 2 and LengthMonths 3.
        RuleFor(data => data.LengthMonths)
            .HasValueWhenApplicationFieldRequired((AddressSectionConfiguration configuration) => configuration.LengthMonths, "SectionConfiguration")
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.LengthLivedHereMonthsRequired))
            .InclusiveBetween(0u, 11u)
            .WithResourceMessage(AddressSectionResource, nameof(AddressSectionStrings.LengthLivedHereMonthsBetweenRange));

        // Consent selections are checked against the configured ConsentDocuments, read from the
        // same context key, and report the ConsentsRequired message.
        RuleFor(data => data.SelectedConsentDocumentIds).RequireSelectedDocumentWhenConfigured(
            (AddressSectionConfiguration configuration) => configuration.ConsentDocuments,
            AddressSectionResource,
            nameof(AddressSectionStrings.ConsentsRequired),
            "SectionConfiguration");
    }

    /// <summary>
    /// Registers the rules built by action under a condition that is evaluated on each validation
    /// run. The condition compares the configuration's flag with value, so the active phone rules
    /// follow the configuration without building a new validator.
    /// </summary>
    private void WhenUseUsaPhoneFormatIs(bool value, Action action)
    {
        When((data, context) =>
        {
            var configuration = context.GetConfigurationFromContext<AddressSectionData, AddressSectionConfiguration>("SectionConfiguration");
            return configuration.UseUsaPhoneFormat == value;
        }, action);
    }

}

public static class AddressSectionDataValidatorExtensions
{
    /// <summary>
    /// The predicate reads data.Ownership directly instead of the rule's value. The factory picks
    /// whose IsRequired flag decides whether Own or Rent is demanded.
    /// </summary>
    public static IRuleBuilderOptions<AddressSectionData, TProperty> OwnershipSetIfRequired<TProperty>(this IRuleBuilder<AddressSectionData, TProperty> rule, Func<AddressSectionConfiguration, ApplicationField> configurationFieldFactory)
    {
        return rule.Must((data, value, context) =>
        {
            var configuration = context.GetConfigurationFromContext<AddressSectionData, AddressSectionConfiguration>("SectionConfiguration");
            var configurationField = configurationFieldFactory(configuration);
            return !configurationField.IsRequired || data.Ownership == OwnershipType.Own || data.Ownership == OwnershipType.Rent;
        });
    }
}
