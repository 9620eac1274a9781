/*
 * Validates loan request data against the section configuration. Purpose and amount must have
 * values when their configured fields are required, and the consent selection is checked when
 * consent documents are configured. Each rule reports a localized message.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;

public class LoanRequestSectionValidator : AbstractValidator<LoanRequestSectionData>
{
	public LoanRequestSectionValidator(IStringLocalizer<LoanRequestSectionStrings> loanRequestSectionStrings)
    {
		RuleFor(data => data.PurposeOfLoanId)
			.HasValueWhenApplicationFieldRequired((LoanRequestSectionConfiguration configuration) => configuration.PurposeOfLoan, "SectionConfiguration")
			.WithResourceMessage(loanRequestSectionStrings, nameof(LoanRequestSectionStrings.PurposeOfLoanRequired));

       RuleFor(data => data.AmountRequested)
			.HasValueWhenApplicationFieldRequired((LoanRequestSectionConfiguration configuration) => configuration.AmountRequested, "SectionConfiguration")
			.WithResourceMessage(loanRequestSectionStrings, nameof(LoanRequestSectionStrings.AmountDesiredRequired));

		// Unlike the two rules above, the localizer and message key go into the extension call
		// itself, along with the same SectionConfiguration key.
		RuleFor(data => data.SelectedConsentDocumentIds)
		.RequireSelectedDocumentWhenConfigured( (LoanRequestSectionConfiguration configuration) => configuration.ConsentDocuments, loanRequestSectionStrings, nameof(LoanRequestSectionStrings.ConsentsRequired), "SectionConfiguration");

    }
}
