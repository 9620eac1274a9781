/*
 * Shows the funding-fee choice for a loan offer, using the fee list held by the shared
 * OffersService. Setup picks the first fee with a non-zero amount as the selection and reports it
 * back to the service. Setup runs again whenever the service raises any of five change events, and
 * those subscriptions are removed on disposal. With exactly one non-zero fee, rendering shows a
 * plain label and amount. Otherwise it shows one button per non-zero fee, and clicking a button
 * makes that fee the selection and sends it to the service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.Loan;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers
{
    public class FundingFees : ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a valueless attribute to every element this component renders, so stylesheet
        /// rules keyed on it match only this markup.
        /// </summary>
        private const string ScopeAttribute = "b-wiit01iz66";

        [Inject]
        private OffersService OffersService { get; set; }
        
        [Inject]
        private IStringLocalizer<OffersStrings> OffersStrings { get; set; }
        
        /// <summary>
        /// Stays false until the first Configure completes, so nothing is rendered before fees are
        /// read.
        /// </summary>
        private bool display;

        /// <summary>
        /// Matched against items of fees by reference when rendering; null means no fee is chosen.
        /// </summary>
        private FundingMethodFeeModel selectedFundingMethodFee;

        private List<FundingMethodFeeModel> fees;

        protected override async Task OnInitializedAsync()
        {
            // All five events share one handler; they must be detached in Dispose, or the service
            // keeps a reference to this component and calls into it after removal.
            OffersService.OnFundingMethodFeesChanged += OnParentChanges;
            OffersService.OnSelectedAmountChanged += OnParentChanges;
            OffersService.OnFundingMethodChanged += OnParentChanges;
            OffersService.OnLoanModelChanged += OnParentChanges;
            OffersService.OnLoanValuesChanged += OnParentChanges;

            await Configure();
            
            this.display = true;
            this.StateHasChanged();
        }
        
        /// <summary>
        /// Discards any earlier pick. With fees of 0, 3.00 and 5.00 it selects the 3.00 entry; with
        /// null fees or only zero amounts it selects null, and still passes that null to the
        /// service.
        /// </summary>
        private async Task Configure()
        {
            selectedFundingMethodFee = null;
            
            fees = OffersService.Fees;
            
            if(fees?.Where(f => f.FeeAmount != 0).Count() > 0)
            {
                selectedFundingMethodFee = fees?.Where(f => f.FeeAmount != 0).FirstOrDefault();
            }
            
            await OffersService.UpdateFundingMethodFee(selectedFundingMethodFee);
        }

        /// <summary>
        /// BankTransfer gives "Delayed Funding"; any other method gives "Immediate Funding".
        /// </summary>
        private string GetLabelTextForFee(FundingMethodFeeModel fundingMethodFee)
        {
            if (fundingMethodFee.Method == FundingMethod.BankTransfer)
            {
                return "Delayed Funding";
            }

            return "Immediate Funding";
        }
        
        /// <summary>
        /// A null fee only clears the local selection without informing the service; the re-render
        /// moves the "active" class to the new choice.
        /// </summary>
        private async Task UpdateFundingMethodFee(FundingMethodFeeModel fee)
        {
            selectedFundingMethodFee = fee;

            if (selectedFundingMethodFee != null)
            {
                await OffersService.UpdateFundingMethodFee(selectedFundingMethodFee);
            }
            
            this.StateHasChanged();
        }

        /// <summary>
        /// Rerunning Configure replaces the user's button choice with the first non-zero fee of the
        /// current list.
        /// </summary>
        private void OnParentChanges(object sender, EventArgs ev)
        {
            Configure();
            
            this.display = true;
            this.StateHasChanged();
        }

        /// <summary>
        /// Runs through the explicit IDisposable.Dispose when the framework disposes the component.
        /// </summary>
        private void Dispose()
        {
            OffersService.OnFundingMethodFeesChanged -= OnParentChanges;
            OffersService.OnSelectedAmountChanged -= OnParentChanges;
            OffersService.OnFundingMethodChanged -= OnParentChanges;
            OffersService.OnLoanModelChanged -= OnParentChanges;
            OffersService.OnLoanValuesChanged -= OnParentChanges;
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }

        /// <summary>
        /// Zero-amount fees are left out of both layouts.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!this.display)
            {
                return;
            }

            // With a single payable fee there is nothing to choose, so a read-only line replaces
            // the buttons. Null fees, or no non-zero fees, fall through to an empty div.
            if (fees?.Where(f => f.FeeAmount != 0).Count() == 1)
            {
                var singleFee = fees.Where(f => f.FeeAmount != 0).FirstOrDefault();

                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "values-table");
                builder.AddAttribute(2, ScopeAttribute);

                builder.OpenElement(3, "span");
                builder.AddAttribute(4, "class", "loan-detail-label");
                builder.AddAttribute(5, ScopeAttribute);
                builder.AddContent(6, (string)OffersStrings["funding_convenience_fee"]);
                builder.AddMarkupContent(7, ":\n");
                builder.CloseElement();

                builder.AddMarkupContent(8, "\n");

                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "loan-detail-value");
                builder.AddAttribute(11, ScopeAttribute);
                builder.AddContent(12, "$");
                // A fee of 2.5 renders as "$2.50"; the invariant culture keeps the dot separator
                // whatever the user's culture.
                builder.AddContent(13, singleFee.FeeAmount.ToString("0.00", CultureInfo.InvariantCulture));
                builder.CloseElement();

                builder.CloseElement();
                return;
            }

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "values-table");
            builder.AddAttribute(16, ScopeAttribute);

            if (fees != null)
            {
                foreach (var fee in fees.Where(f => f.FeeAmount != 0))
                {
                    var buttonClass = "loan-selection-btn";

                    // The selection counts only if it is the same object from the current list, so
                    // an equal fee from an older list is not marked active.
                    if (ReferenceEquals(selectedFundingMethodFee, fee))
                    {
                        buttonClass += " active";
                    }

                    // Sequence numbers 17 to 32 repeat on each pass, because Blazor expects one
                    // fixed number per source position when comparing renders.
                    builder.OpenElement(17, "button");
                    builder.AddAttribute(18, "style", "margin-bottom: .5rem;");
                    builder.AddAttribute(19, "class", buttonClass);
                    builder.AddAttribute(20, "type", "button");
                    // Each lambda captures that iteration's fee, so every button selects its own
                    // entry.
                    builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateFundingMethodFee(fee)));
                    builder.AddAttribute(22, ScopeAttribute);

                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "loan-name");
                    builder.AddAttribute(25, ScopeAttribute);
                    builder.AddContent(26, GetLabelTextForFee(fee));
                    builder.CloseElement();

                    builder.AddMarkupContent(27, "\n");

                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "loan-amount");
                    builder.AddAttribute(30, ScopeAttribute);
                    builder.AddMarkupContent(31, "\n$");
                    builder.AddContent(32, fee.FeeAmount.ToString("0.00", CultureInfo.InvariantCulture));
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }
    }
}
