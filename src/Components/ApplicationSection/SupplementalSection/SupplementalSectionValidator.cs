/*
 * Validates the supplemental section data. Each answer field must have a value when its matching
 * configuration field is required, consents must be selected when consent documents are
 * configured, and monthly expenses may not be negative. Every failure message is looked up in the
 * section's localized strings by the resource property's name.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.SupplementalSection;

using UI;

/// <summary>
/// Each rule reads its requirement from SupplementalSectionConfiguration through a selector lambda
/// rather than from the data itself, so the same validator serves configurations that make
/// different fields optional.
/// </summary>
public class SupplementalSectionValidator : AbstractValidator<SupplementalSectionData>
{
    /// <summary>
    /// In the expenses chain, each WithResourceMessage applies to the check just before it: a
    /// missing required value gets the required message, and a negative amount gets the second one,
    /// so 0 passes and -1 fails. Consents use a separate extension that takes the localizer and key
    /// directly instead of WithResourceMessage.
    /// </summary>
    public SupplementalSectionValidator(IStringLocalizer<SupplementalSectionStrings> supplementalSectionStrings)
    {
        // Marital Status
        RuleFor(data => data.MaritalStatus)
            .HasValueWhenApplicationFieldRequired((SupplementalSectionConfiguration configuration) => configuration.MaritalStatus)
            .WithResourceMessage(supplementalSectionStrings, nameof(SupplementalSectionStrings.MaritalStatusRequired));

        // Number of Dependents
        RuleFor(data => data.NumberOfDependents)
            .HasValueWhenApplicationFieldRequired((SupplementalSectionConfiguration configuration) => configuration.NumberOfDependents)
            .WithResourceMessage(supplementalSectionStrings, nameof(SupplementalSectionStrings.NumOfDependentsRequired));
            
        // Mode of Transportation
        RuleFor(data => data.ModeOfTransportationId)
            .HasValueWhenApplicationFieldRequired((SupplementalSectionConfiguration configuration) => configuration.ModeOfTransportation)
            .WithResourceMessage(supplementalSectionStrings, nameof(SupplementalSectionStrings.ModeOfTransportationRequired));
        
        // Total Monthly Expenses
        RuleFor(data => data.TotalMonthlyExpensesExcludingRentAndMortgage)
            .HasValueWhenApplicationFieldRequired((SupplementalSectionConfiguration configuration) => configuration.TotalMonthlyExpensesExcludingRentAndMortgage)
            .WithResourceMessage(supplementalSectionStrings, nameof(SupplementalSectionStrings.TotalMonthlyExpensesExcludingRentAndMortgageRequired))
            .GreaterThanOrEqualTo(0)
            .WithResourceMessage(supplementalSectionStrings, nameof(SupplementalSectionStrings.TotalMonthlyExpensesExcludingRentAndMortgageGreaterThanZero));
        
        // Payday Loan in Last Six Months
        RuleFor(data => data.PaydayLoanInLastSixMonths)
            .HasValueWhenApplicationFieldRequired((SupplementalSectionConfiguration configuration) => configuration.PaydayLoanInLastSixMonths)
            .WithResourceMessage(supplementalSectionStrings, nameof(SupplementalSectionStrings.PaydayInLastSixMonthsRequired));
            
        // Time In The Country
        RuleFor(data => data.TimeInTheCountryId)
            .HasValueWhenApplicationFieldRequired((SupplementalSectionConfiguration configuration) => configuration.TimeInTheCountry)
            .WithResourceMessage(supplementalSectionStrings, nameof(SupplementalSectionStrings.TimeInTheUsRequired));
        
        // Consents
        RuleFor(data => data.SelectedConsentDocumentIds)
            .RequireSelectedDocumentWhenConfigured(
                (SupplementalSectionConfiguration configuration) => configuration.ConsentDocuments,
                supplementalSectionStrings, nameof(SupplementalSectionStrings.ConsentsRequired));
    }
}
