/*
 * Validates the personal-property form record with FluentValidation. Every value that the user
 * enters gets its own rule. The rule requires a value only when the matching field, chosen by a
 * selector on PersonalPropertySectionConfiguration, is marked as required. A failure reports a
 * localized message from PersonalPropertySectionStrings under the resource name given for that
 * rule. LocalId and SelectedConsentDocumentIds have no rules.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection
{
    /// <summary>
    /// All eleven rules are registered in the constructor. They are separate RuleFor chains, so
    /// FluentValidation runs each one and collects every failure rather than stopping at the first.
    /// </summary>
    public class PersonalPropertySectionValidator : AbstractValidator<PersonalPropertySectionData>
    {
        public PersonalPropertySectionValidator(IStringLocalizer<PersonalPropertySectionStrings> personalPropertySectionStrings)
        {
            // The explicit parameter type on the selector lambda tells the generic extension which
            // configuration type it reads the field from.
            RuleFor(data => data.Make)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.Make)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.MakeRequired));

            RuleFor(data => data.Model)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.Model)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.ModelRequired));

            // Each resource name is taken with nameof, so renaming a string in
            // PersonalPropertySectionStrings breaks the build instead of silently losing the
            // message.
            RuleFor(data => data.SerialNumber)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.SerialNumber)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.SerialNumberRequired));

            RuleFor(data => data.AddressOne)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.AddressOne)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.AddressOneRequired));

            RuleFor(data => data.AddressTwo)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.AddressTwo)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.AddressTwoRequired));

            RuleFor(data => data.City)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.City)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.CityRequired));

            RuleFor(data => data.Zip)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.Zip)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.ZipRequired));

            RuleFor(data => data.County)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.County)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.CountyRequired));

            // State is selected as an option field rather than a plain field, and the same
            // required check still applies to the abbreviation string.
            RuleFor(data => data.State)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.State)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.StateRequired));

            // EstimatedValue is a nullable decimal; MapToSection turns a missing personal property
            // into 0 rather than null.
            RuleFor(data => data.EstimatedValue)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.EstimatedValue)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.EstimatedValueRequired));

            // Condition is a nullable enum, so an unanswered choice stays null here.
            RuleFor(data => data.Condition)
                .HasValueWhenApplicationFieldRequired(
                    (PersonalPropertySectionConfiguration configuration) => configuration.Condition)
                .WithResourceMessage(personalPropertySectionStrings, nameof(PersonalPropertySectionStrings.ConditionRequired));
        }
    }
}
