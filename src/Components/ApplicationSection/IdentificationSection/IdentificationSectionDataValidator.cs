/*
 * Checks an identification section's data with FluentValidation rules. Each presence rule gets a
 * selector into IdentificationSectionConfiguration, so a field is demanded according to that
 * section configuration. Failure messages come from localized resources looked up by key. Issued
 * and expiration dates also get ordering checks.
 */
using System;
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;

public class IdentificationSectionDataValidator : AbstractValidator<IdentificationSectionData>
{
    /// <summary>
    /// The parameter shares its name with the resource class, so the keys below reach the class
    /// through Resources.; nameof yields a plain key string such as "NumberRequired" for the
    /// localizer.
    /// </summary>
    public IdentificationSectionDataValidator(IStringLocalizer<IdentificationSectionStrings> IdentificationSectionStrings)
    {
        RuleFor(data => data.IdentificationTypeId)
            .HasValueWhenApplicationFieldRequired((IdentificationSectionConfiguration configuration) => configuration.IdentificationTypeId)
            .WithResourceMessage(IdentificationSectionStrings, nameof(Resources.IdentificationSectionStrings.IdentificationTypeIdRequired));
        RuleFor(data => data.Number)
            .HasValueWhenApplicationFieldRequired((IdentificationSectionConfiguration configuration) => configuration.Number)
            .WithResourceMessage(IdentificationSectionStrings, nameof(Resources.IdentificationSectionStrings.NumberRequired));
        RuleFor(data => data.IssuedDate)
            .HasValueWhenApplicationFieldRequired((IdentificationSectionConfiguration configuration) => configuration.IssuedDate)
            .WithResourceMessage(IdentificationSectionStrings, nameof(Resources.IdentificationSectionStrings.IssuedDateRequired))
            .LessThan(DateTime.Now.AddDays(1))
            .WithResourceMessage(IdentificationSectionStrings, nameof(Resources.IdentificationSectionStrings.IssuedDateInPast));
        RuleFor(data => data.ExpirationDate)
            .HasValueWhenApplicationFieldRequired((IdentificationSectionConfiguration configuration) => configuration.ExpirationDate)
            .WithResourceMessage(IdentificationSectionStrings, nameof(Resources.IdentificationSectionStrings.ExpirationDateRequired))
            .GreaterThan(data => data.IssuedDate)
            .WithResourceMessage(IdentificationSectionStrings, nameof(Resources.IdentificationSectionStrings.ExpirationLaterThanIssuedDate));
        RuleFor(data => data.IdStateAbbreviation)
            .HasValueWhenApplicationFieldRequired((IdentificationSectionConfiguration configuration) => configuration.IdState)
            .WithResourceMessage(IdentificationSectionStrings, nameof(Resources.IdentificationSectionStrings.IdStateAbbreviationRequired));
        // Consents are checked against the configured consent documents.
        RuleFor(data => data.SelectedConsentDocumentIds)
            .RequireSelectedDocumentWhenConfigured(
                (IdentificationSectionConfiguration configuration) => configuration.ConsentDocuments,
                IdentificationSectionStrings, 
                nameof(Resources.IdentificationSectionStrings.ConsentsRequired),
                "SectionConfiguration");
    }
}
