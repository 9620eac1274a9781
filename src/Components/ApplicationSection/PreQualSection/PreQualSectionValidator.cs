/*
 * Declares the FluentValidation rules for the pre-qualification form data, and every error message
 * comes from a localized string resource. Most fields start with a required check that is switched
 * on or off by a matching entry in the section configuration, followed by format, length or range
 * checks. The configuration is read from the validation context under the key
 * "SectionConfiguration". It also decides the phone number format and whether the phone must be
 * verified, so callers must place it there before validating. All rules are registered once in the
 * constructor and then reused on each validation call.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using System;
using Zenlaria.App.Components.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection
{
    public class PreQualSectionValidator : AbstractValidator<PreQualSectionData>
    {
        private static readonly char[] SpecialChars = "!@#$%^&*()".ToCharArray();

        private readonly IStringLocalizer<PreQualSectionStrings> _preQualSectionResource;
        private readonly IProfileProvider _profileProvider;

        /// <summary>
        /// Builds the whole rule set. The injected localizer supplies the text for every message
        /// key passed to WithResourceMessage. It is stored before the first rule so the chains
        /// below can use it.
        /// </summary>
        public PreQualSectionValidator(
            IStringLocalizer<PreQualSectionStrings> PreQualResources
        )
        {
            _preQualSectionResource = PreQualResources;

            // Name rules run the configurable required check, then ValidName, then a length cap.
            // First name allows 64 characters, while middle and last names below allow 32.
            RuleFor(data => data.FirstName)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.FirstName)
                .WithResourceMessage(_preQualSectionResource, "FirstNameRequired")
                .ValidName()
                .WithResourceMessage(_preQualSectionResource, "FirstNameNumbersNotAllowed")
                .MaximumLength(64);

            RuleFor(data => data.MiddleName)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.MiddleName)
                .WithResourceMessage(_preQualSectionResource, "PreQualMiddleNameRequired")
                .ValidName()
                .WithResourceMessage(_preQualSectionResource, "PreQualMiddleNameNumbersNotAllowed")
                .MaximumLength(32);

            RuleFor(data => data.LastName)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.LastName)
                .WithResourceMessage(_preQualSectionResource, "LastNameRequired")
                .ValidName()
                .WithResourceMessage(_preQualSectionResource, "LastNameNumbersNotAllowed")
                .MaximumLength(32);

            RuleFor(data => data.Suffix)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.Suffix)
                .WithResourceMessage(_preQualSectionResource, "PreQualSuffixRequired");

            // DateTime.Now.Date is read once, when the validator is built, so the past-date cutoff
            // is the construction date and not the date of each validation. GreaterThan is strict:
            // 1900-01-01 fails and 1900-01-02 passes.
            RuleFor(data => data.BirthDate)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.BirthDate)
                .WithResourceMessage(_preQualSectionResource, "BirthDateRequired")
                .LessThan(DateTime.Now.Date)
                .WithResourceMessage(_preQualSectionResource, "BirthDateIsPast")
                .GreaterThan(new DateTime(1900, 1, 1))
                .WithResourceMessage(_preQualSectionResource, "BirthDateRequired");

            // Each Unless with ApplyConditionTo.CurrentValidator guards only the check just before
            // it. An empty SSN therefore skips the nine-character and digits-only checks but still
            // faces the required check. For example, "12345" fails the length check, and a
            // nine-character value containing a letter fails the digits check.
            RuleFor(data => data.SSN)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.SSN)
                .WithResourceMessage(_preQualSectionResource, "PreQualSSNRequired")
                .LengthOrEmpty(9)
                .WithResourceMessage(_preQualSectionResource, "PreQualMustHave9Digits", "SSN/ITIN")
                .Unless(data => string.IsNullOrEmpty(data.SSN), ApplyConditionTo.CurrentValidator)
                .OnlyNumbers()
                .WithResourceMessage(_preQualSectionResource, "PreQualSSNOnlyNumbers")
                .Unless(data => string.IsNullOrEmpty(data.SSN), ApplyConditionTo.CurrentValidator);

            // Follows the SSN pattern with a length of four. "123" fails the length check and
            // "12a4" fails the digits check, while an empty value skips both.
            RuleFor(data => data.SsnLast4)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.SsnLast4)
                .WithResourceMessage(_preQualSectionResource, "PreQualSsnLast4Required")
                .LengthOrEmpty(4)
                .WithResourceMessage(_preQualSectionResource, "PreQualLas4SSNMustHave4Digits", "SSN/ITIN")
                .Unless(data => string.IsNullOrEmpty(data.SsnLast4), ApplyConditionTo.CurrentValidator)
                .OnlyNumbers()
                .WithResourceMessage(_preQualSectionResource, "PreQualLast4SSNOnlyNumbers")
                .Unless(data => string.IsNullOrEmpty(data.SsnLast4), ApplyConditionTo.CurrentValidator);

            // Income must be above zero and at most 99999.99. Both 0 and -5 fail the positive
            // check, 100000 fails the too-high check, and 99999.99 passes. Net pay below uses the
            // same bounds.
            RuleFor(data => data.MonthlyIncomeAmount)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.MonthlyIncomeAmount)
                .WithResourceMessage(_preQualSectionResource, "PreQualMonthlyIncomeRequired")
                .GreaterThan(0m)
                .WithResourceMessage(_preQualSectionResource, "PreQualMonthlyIncomeIsPositive")
                .LessThanOrEqualTo(99999.99m)
                .WithResourceMessage(_preQualSectionResource, "PreQualMonthlyIncomeTooHigh");

            RuleFor(data => data.NetPayAmount)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.NetPayAmount)
                .WithResourceMessage(_preQualSectionResource, "PreQualNetPayRequired")
                .GreaterThan(0m)
                .WithResourceMessage(_preQualSectionResource, "PreQualNetPayIsPositive")
                .LessThanOrEqualTo(99999.99m)
                .WithResourceMessage(_preQualSectionResource, "PreQualNetPayTooHigh");

            RuleFor(data => data.StateResidenceId)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.StateResidenceId)
                .WithResourceMessage(_preQualSectionResource, "PreQualStateRequired", "PreQualStateOfResidenceId");

            RuleFor(data => data.RequiredLoanAmount)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.RequiredLoanAmount)
                .WithResourceMessage(_preQualSectionResource, "PreQualRequestedLoanAmount");

            RuleFor(data => data.PrimaryPhoneTypeId)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.PrimaryPhoneTypeId)
                .WithResourceMessage(_preQualSectionResource, "PhoneTypeRequired");

            // Only one of the two phone blocks applies per validation, because the same
            // configuration flag is compared with true here and with false below.
            WhenUseUsaPhoneFormatIs(true, () =>
            {
                // USA format needs exactly ten characters, all digits, such as 5551234567. The
                // digits check has no WithResourceMessage of its own.
                RuleFor(data => data.PrimaryPhoneNumber)
                    .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.PrimaryPhoneNumber)
                    .WithResourceMessage(_preQualSectionResource, "PhoneNumberRequired")
                    .LengthOrEmpty(10)
                    .WithResourceMessage(_preQualSectionResource, "PhoneNumberTenDigits")
                    .OnlyNumbers();
            });
            WhenUseUsaPhoneFormatIs(false, () =>
            {
                // Other formats allow up to 24 characters made of digits, hyphens, parentheses and
                // whitespace. "(555) 123-4567" passes, and "+1 555" fails on the plus sign. The *
                // in the pattern lets an empty value pass this check.
                RuleFor(data => data.PrimaryPhoneNumber)
                    .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.PrimaryPhoneNumber)
                    .WithResourceMessage(_preQualSectionResource, "PhoneNumberRequired")
                    .MaximumLength(24)
                    .Only("^[0-9-()\\s]*$");
            });

            // Partner customer id is capped at 11 characters and must be digits only.
            RuleFor(data => data.PartnerCustomerId)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.PartnerCustomerId)
                .WithResourceMessage(_preQualSectionResource, "PreQualPartnerCustomerId")
                .MaximumLength(11)
                .OnlyNumbers()
                .WithResourceMessage(_preQualSectionResource, "PartnerCustomerIdNumericOnly");

            // The length cap applies to every email. The format check in the When block below runs
            // only for non-blank values, so a blank optional address gets no format error.
            RuleFor(data => data.EmailAddress)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.EmailAddress)
                .WithResourceMessage(_preQualSectionResource, "EmailRequired")
                .MaximumLength(48);

            When(data => !string.IsNullOrWhiteSpace(data.EmailAddress), () =>
            {
                // AspNetCoreCompatible mode does a loose check around the @ sign instead of
                // matching a full address grammar.
                RuleFor(data => data.EmailAddress).EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                 .WithResourceMessage(_preQualSectionResource, "EmailInvalid");
            });

            RuleFor(data => data.IdentificationTypeId)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.IdentificationTypeId)
                .WithResourceMessage(_preQualSectionResource, "PreQualIdentificationTypeIdRequired");

            // The value checked is IdStateAbbreviation, but its required switch is the
            // configuration's IdState entry.
            RuleFor(data => data.IdStateAbbreviation)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.IdState)
                .WithResourceMessage(_preQualSectionResource, "StateRequired");

            RuleFor(data => data.Number)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.Number)
                .WithResourceMessage(_preQualSectionResource, "PreQualNumberRequired");

            RuleFor(data => data.PurposeOfLoanId)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.PurposeOfLoan)
                .WithResourceMessage(_preQualSectionResource, "PurposeOfLoanRequired");

            RuleFor(data => data.ReferralPromoCode)
                .HasValueWhenApplicationFieldRequired((PreQualSectionConfiguration configuration) => configuration.ReferralPromoCode)
                .WithResourceMessage(_preQualSectionResource, "PreQualReferralPromoCodeRequired");

            // Consent is tied to the configured ConsentDocuments list rather than a plain required
            // flag. The localizer and message key are passed straight to the extension.
            RuleFor(data => data.SelectedConsentDocumentIds)
                .RequireSelectedDocumentWhenConfigured(
                    (PreQualSectionConfiguration configuration) => configuration.ConsentDocuments,
                    _preQualSectionResource,
                    "ConsentsRequired");

            // When the configuration says the selected primary phone type must be verified,
            // validation fails unless IsPhoneNumberVerified is true. The error is attached to
            // PrimaryPhoneNumber, not to the verification flag.
            When((data, context) => Validation_Extensions.GetConfigurationFromContext<PreQualSectionData, PreQualSectionConfiguration>(context, "SectionConfiguration").MustVerifyPhone(data.PrimaryPhoneTypeId), () =>
            {
                RuleFor(data => data.PrimaryPhoneNumber)
                    .Must((data, val) => data.IsPhoneNumberVerified)
                    .WithResourceMessage(_preQualSectionResource, "PhoneNumberVerify");
            });
        }

        /// <summary>
        /// Wraps When so that the phone rules registered inside action run only when the
        /// configuration's UseUsaPhoneFormat equals value. The configuration is looked up on each
        /// validation, not when the rule is registered.
        /// </summary>
        private void WhenUseUsaPhoneFormatIs(bool value, Action action)
        {
            When((data, context) => Validation_Extensions.GetConfigurationFromContext<PreQualSectionData, PreQualSectionConfiguration>(context, "SectionConfiguration").UseUsaPhoneFormat == value, action);
        }
    }
}
