/*
 * Validates the section data. The answer must have a value when the configured link field is
 * required, using a selector for that field and the key SectionConfiguration. A missing answer
 * reports the localized LoanAppLinkRequired message.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;

public class LoanApplicationLinkSectionValidator : AbstractValidator<LoanApplicationLinkSectionData>
{
	public LoanApplicationLinkSectionValidator(IStringLocalizer<LoanApplicationLinkSectionStrings> loanApplicationSectionStrings)
    {
        RuleFor(data => data.LoanApplicationLink)
			.HasValueWhenApplicationFieldRequired((LoanApplicationLinkSectionConfiguration configuration) => configuration.LoanApplicationLink, "SectionConfiguration")
			.WithResourceMessage(loanApplicationSectionStrings, nameof(LoanApplicationLinkSectionStrings.LoanAppLinkRequired));
    }
}
