/*
 * Fetches one loan's details by RefinanceLoanId when the component initializes, then renders a
 * sticky header with a collapsible panel of read-only loan fields. OnInitializedAsync stores the
 * result in loanDetails and only then sets display, so BuildRenderTree outputs nothing until the
 * data is there. Clicking the svg icon in the header calls ToggleLoanDetails, which flips
 * showLoanDetails and re-renders. The form body is emitted only while that flag is true. Each
 * element built here carries ScopeAttribute as a valueless attribute, which is what Blazor's
 * isolated CSS selectors match.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Shared.Api.Models.CustomerPortal.Loan;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.RefinanceSection;

public class RefinanceSectionComponent : ComponentBase
{
	private const string ScopeAttribute = "b-w18tbhqs9c";
	private const string InputWrapperClass = "k-textbox k-input form-control telerik-blazor k-input-solid k-rounded-md k-input-md";

	/// <summary>
	/// Stays false until the loan has loaded. This guards BuildRenderTree from reading a null
	/// loanDetails.
	/// </summary>
	private bool display;

	[Parameter]
	public uint? RefinanceLoanId { get; set; }

	[Inject]
	private LoanApplicationProvider LoanApplicationProvider { get; set; }
	[Inject]
	private IStringLocalizer<MiscStrings> Lang { get; set; }

	private bool showLoanDetails;

	private LoanResponse loanDetails;
	
	protected override async Task OnInitializedAsync()
	{
		// Set before the await, so the panel starts expanded on the first visible render.
		showLoanDetails = true;
		// RefinanceLoanId must be supplied, because calling .Value on a null nullable throws
		// InvalidOperationException.
		var loanDetails = await LoanApplicationProvider.GetLoanDetails(RefinanceLoanId!.Value);
		
		this.loanDetails = loanDetails;
		// Set last so that loanDetails is already assigned when the render that follows
		// initialization reads it.
		display = true;
	}
	
	private void ToggleLoanDetails()
	{
		// Both icons call this, so each click alternates between the collapsed and expanded
		// layouts.
		showLoanDetails = !showLoanDetails;
		StateHasChanged();
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The first render happens while the fetch is still awaited, so it produces an empty tree.
		if (!display)
			return;

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "style", "position: sticky; top: 0; z-index: 1000; background-color: white; box-shadow: 0 1px 3px lightgray; border-radius: 4px;");
		builder.AddAttribute(2, ScopeAttribute);

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "section-heading section-active");
		builder.AddAttribute(5, "style", "grid-template-columns: 3rem 1fr 1fr;");
		builder.AddAttribute(6, ScopeAttribute);
		builder.AddMarkupContent(7, "<div " + ScopeAttribute + "></div>\r\n\t\t\t");

		builder.OpenElement(8, "div");
		builder.AddAttribute(9, ScopeAttribute);
		builder.OpenElement(10, "span");
		builder.AddAttribute(11, "class", "section-heading-title");
		builder.AddAttribute(12, ScopeAttribute);
		builder.AddContent(13, Lang["previous_loan"].Value);
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(14, "\r\n\t\t\t");

		builder.OpenElement(15, "div");
		builder.AddAttribute(16, "style", "color: white; fill: white; display: block; margin: auto 0 auto auto;");
		builder.AddAttribute(17, ScopeAttribute);
		// Only one of the two icons is rendered, chosen by the current panel state.
		if (showLoanDetails)
		{
			// BuildToggleIcon uses eight sequence numbers from its start. Here 18 gives 18–25, and
			// the other branch uses 26–33. The two ranges don't overlap, and both stay below the
			// 34 used next.
			BuildToggleIcon(builder, 18, "0 0 512 512", "font-size: 1.5rem; cursor: pointer; margin-bottom: 0.5rem;",
				"M32 416c-17.7 0-32 14.3-32 32s14.3 32 32 32H480c17.7 0 32-14.3 32-32s-14.3-32-32-32H32z");
		}
		else
		{
			BuildToggleIcon(builder, 26, "0 0 448 512", "font-size: 1.5rem; cursor: pointer;",
				"M256 80c0-17.7-14.3-32-32-32s-32 14.3-32 32V224H48c-17.7 0-32 14.3-32 32s14.3 32 32 32H192V432c0 17.7 14.3 32 32 32s32-14.3 32-32V288H400c17.7 0 32-14.3 32-32s-14.3-32-32-32H256V80z");
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(34, "\r\n\t\t");

		builder.OpenElement(35, "form");
		builder.AddAttribute(36, "id", "general-section-form");
		builder.AddAttribute(37, ScopeAttribute);
		if (showLoanDetails)
		{
			builder.OpenElement(38, "div");
			builder.AddAttribute(39, "class", "container");
			builder.AddAttribute(40, ScopeAttribute);
			builder.OpenElement(41, "div");
			builder.AddAttribute(42, "class", "row row-cols-1 row-cols-lg-4");
			builder.AddAttribute(43, ScopeAttribute);

			// The id is passed as a boxed uint. It is the only field given an explicit input type.
			BuildReadOnlyField(builder, "loan-id", "loan_id", RefinanceLoanId, "text");
			// The invariant culture and the "0.00" format give a dot decimal with two places. For
			// example, 1234.5 becomes "$1234.50".
			BuildReadOnlyField(builder, "balance", "balance",
				"$" + loanDetails.PayoffAmount.ToString("0.00", CultureInfo.InvariantCulture));
			// ToShortDateString uses the current culture, unlike the money fields above.
			BuildReadOnlyField(builder, "origination-date", "next_payment_date",
				loanDetails.NextPaymentDate.ToShortDateString());
			BuildReadOnlyField(builder, "min-amount-due", "minimum_amount_due",
				"$" + loanDetails.AmountDue.ToString("0.00", CultureInfo.InvariantCulture));

			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
	}

	private void BuildToggleIcon(RenderTreeBuilder builder, int sequence, string viewBox, string style, string path)
	{
		builder.OpenElement(sequence, "svg");
		builder.AddAttribute(sequence + 1, "xmlns", "http://www.w3.org/2000/svg");
		builder.AddAttribute(sequence + 2, "height", "1em");
		builder.AddAttribute(sequence + 3, "viewBox", viewBox);
		builder.AddAttribute(sequence + 4, "style", style);
		builder.AddAttribute(sequence + 5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleLoanDetails));
		builder.AddAttribute(sequence + 6, ScopeAttribute);
		builder.AddMarkupContent(sequence + 7, "<path d=\"" + path + "\" " + ScopeAttribute + "></path>");
		builder.CloseElement();
	}

	/// <summary>
	/// Builds one grid column holding a localized label and a read-only input. The label's "for"
	/// attribute matches the input's id. When inputType is null, no type attribute is emitted.
	/// </summary>
	private void BuildReadOnlyField(RenderTreeBuilder builder, string inputId, string labelKey, object value, string inputType = null)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "col");
		builder.AddAttribute(2, ScopeAttribute);

		builder.OpenElement(3, "label");
		builder.AddAttribute(4, "for", inputId);
		builder.AddAttribute(5, "class", "form-label");
		builder.AddAttribute(6, ScopeAttribute);
		builder.OpenElement(7, "span");
		builder.AddAttribute(8, ScopeAttribute);
		builder.AddContent(9, Lang[labelKey].Value);
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(10, "\r\n\t\t\t\t\t\t\t");

		builder.OpenElement(11, "span");
		builder.AddAttribute(12, "class", InputWrapperClass);
		builder.AddAttribute(13, ScopeAttribute);
		builder.OpenElement(14, "input");
		builder.AddAttribute(15, "id", inputId);
		builder.AddAttribute(16, "class", "k-input-inner");
		// value is an object, so numbers and preformatted strings share the same attribute.
		builder.AddAttribute(17, "value", value);
		if (inputType != null)
			builder.AddAttribute(18, "type", inputType);
		builder.AddAttribute(19, "readonly");
		builder.AddAttribute(20, ScopeAttribute);
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}
}
