using System;
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;

/// <summary>
/// Each field is required only when the loaded configuration marks it required; the date rules also
/// apply to optional dates that were filled in.
/// </summary>
public class IdentificationSectionDataValidator : AbstractValidator<IdentificationSectionData>
{
    public IdentificationSectionDataValidator(IStringLocalizer<IdentificationSectionStrings> IdentificationSectionStrings)
    {
        RuleFor(data => data.IdentificationTypeId)
            .HasValueWhenApplicationFieldRequired(configuration => configuration.IdentificationTypeId)
            .WithResourceMessage(IdentificationSectionStrings, nameof(IdentificationSectionStrings.IdentificationTypeIdRequired));
        RuleFor(data => data.Number)
            .HasValueWhenApplicationFieldRequired(configuration => configuration.Number)
            .WithResourceMessage(IdentificationSectionStrings, nameof(IdentificationSectionStrings.NumberRequired));
        RuleFor(data => data.IssuedDate)
            .HasValueWhenApplicationFieldRequired(configuration => configuration.IssuedDate)
            .WithResourceMessage(IdentificationSectionStrings, nameof(IdentificationSectionStrings.IssuedDateRequired))
            .LessThan(DateTime.Now.AddDays(1))
            .WithResourceMessage(IdentificationSectionStrings, nameof(IdentificationSectionStrings.IssuedDateInPast));
        RuleFor(data => data.ExpirationDate)
            .HasValueWhenApplicationFieldRequired(configuration => configuration.ExpirationDate)
            .WithResourceMessage(IdentificationSectionStrings, nameof(IdentificationSectionStrings.ExpirationDateRequired))
            .GreaterThan(data => data.IssuedDate)
            .WithResourceMessage(IdentificationSectionStrings, nameof(IdentificationSectionStrings.ExpirationLaterThanIssuedDate));
        RuleFor(data => data.IdStateAbbreviation)
            .HasValueWhenApplicationFieldRequired(configuration => configuration.IdState)
            .WithResourceMessage(IdentificationSectionStrings, nameof(IdentificationSectionStrings.IdStateAbbreviationRequired));
        // Consent documents are checked against the section configuration, which is named
        // "SectionConfiguration" for this rule.
        RuleFor(data => data.SelectedConsentDocumentIds)
            .RequireSelectedDocumentWhenConfigured(
                configuration => configuration.ConsentDocuments,
                IdentificationSectionStrings, 
                nameof(IdentificationSectionStrings.ConsentsRequired),
                "SectionConfiguration");
    }
}
