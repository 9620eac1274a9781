/*
 * Validates the vehicle property section of a loan application with FluentValidation, mostly by
 * checking that each field has a value when the section configuration marks it as required. Each
 * such rule passes a selector for the matching VehiclePropertySectionConfiguration field and the
 * "SectionConfiguration" key, and gets a localized message from VehiclePropertySectionStrings. A
 * few fields add format checks on top: the VIN's length, and the year's length and digits.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;

public class VehiclePropertySectionValidator : AbstractValidator<VehiclePropertySectionData>
{
    public VehiclePropertySectionValidator(IStringLocalizer<VehiclePropertySectionStrings> vehiclePropertyStrings)
    {
        // Inside any one rule, the first failing validator stops the rest of that rule's chain.
        // For example, an empty required VIN reports only the required message and never reaches
        // the 17-character check.
        RuleLevelCascadeMode = CascadeMode.Stop;

        // The rule below is only registered for data whose SecureLoanWithVehicle is true.
        // GetValueOrDefault turns null into false, so null and false both skip it.
        When(data => data.SecureLoanWithVehicle.GetValueOrDefault(), () =>
        {
            RuleFor(data => data.SecureLoanWithVehicle)
                .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.SecureLoanWithVehicle, "SectionConfiguration")
                .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertySecureLoanWithVehicleRequired");
        });

        // Length(17) demands exactly 17 characters, so a 16-character VIN fails.
        // FluentValidation's length check lets null through, so a missing VIN is judged only by
        // the required check.
        RuleFor(data => data.Vin)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.Vin, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyVinRequired")
            .Length(17);

        RuleFor(data => data.Year)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.Year, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyYearRequired");

        // The format rules run only when Year is non-empty. This keeps a blank year limited to the
        // required rule above instead of also failing Length(4).
        When(data => data?.Year != null && data.Year.Length > 0, () =>
        {
            // With the stop cascade, OnlyNumbers is reached only after the length passes. "98"
            // fails on length alone, while "19a8" passes length and goes on to the digit check.
            RuleFor(data => data.Year)
                .Length(4)
                .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyYear4Digits")
                .OnlyNumbers();
        });

        RuleFor(data => data.Make)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.Make, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyMakeRequired");

        RuleFor(data => data.Model)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.Model, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyModelRequired");

        // The When clause applies to the validators before it, so the mileage requirement is
        // skipped only when Exempt is true. A null or false Exempt keeps the check.
        RuleFor(data => data.Mileage)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.Mileage, "SectionConfiguration")
            .When(data => !data.Exempt.HasValue || (data.Exempt.HasValue && data.Exempt.Value == false))
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyMileageRequired");

        RuleFor(data => data.AmountOwed)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.AmountOwed, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyAmountOwedRequired");

        RuleFor(data => data.InsuranceCoverageType)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.InsuranceCoverage, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyInsuranceCoverageRequired");

        RuleFor(data => data.TagStateId)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.TagStateId, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyTagStateRequired");

        RuleFor(data => data.Color)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.Color, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyColorRequired");

        // Unlike the other rules, this call takes the localizer and message key itself, and checks
        // the selected document IDs against the configured consent documents.
        RuleFor(data => data.SelectedConsentDocumentIds)
            .RequireSelectedDocumentWhenConfigured((VehiclePropertySectionConfiguration configuration) => configuration.ConsentDocuments, vehiclePropertyStrings, "VehiclePropertyConsentsRequired", "SectionConfiguration");

        RuleFor(data => data.VehicleType)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.VehicleType, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyTypeRequired");

        RuleFor(data => data.TitleNumber)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.TitleNumber, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyTitleNumberRequired");

        RuleFor(data => data.TagNumber)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.TagNumber, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyTagNumberRequired");

        RuleFor(data => data.TagCounty)
            .HasValueWhenApplicationFieldRequired((VehiclePropertySectionConfiguration configuration) => configuration.TagCounty, "SectionConfiguration")
            .WithResourceMessage(vehiclePropertyStrings, "VehiclePropertyTagCountryRequired");
    }
}
