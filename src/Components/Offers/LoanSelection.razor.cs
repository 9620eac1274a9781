/*
 * Renders the loan product picker as one button per offer, each showing the offer's name and its
 * amount range. The offer list and the selected id are local copies of OffersService state, taken
 * at initialization and again whenever the service reports a loan model or funding method change.
 * Clicking a button highlights it at once and then adopts whichever id the service returns from
 * UpdateLoanModel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers
{
    public class LoanSelection : ComponentBase, IDisposable
    {
        /// <summary>
        /// Scope attribute added to each element so the component's isolated styles apply.
        /// </summary>
        private const string CssScope = "b-9ujcll5tku";

        //
        // Properties
        //
        [Parameter]
        public int SectionId { get; set; }

        [Inject]
        OffersService OffersService { get; set; }

        [Inject]
        IStringLocalizer<OffersStrings> OffersStrings { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The heading always renders; the form renders only after initialization sets this flag.
        /// </summary>
        bool display;
        /// <summary>
        /// Nullable; while null, no button carries the active class.
        /// </summary>
        private int? selectedLoanModelId;
        private List<AvailableLoanModel> availableLoanModels = new List<AvailableLoanModel>();
        
        //
        // Methods
        //
        public void Dispose()
        {
            // Detaches the same two handlers OnInitializedAsync attaches.
            OffersService.OnLoanModelChanged -= OnParentChanges;
            OffersService.OnFundingMethodChanged -= OnParentChanges;
        }

        protected override async Task OnInitializedAsync()
        {
            OffersService.OnLoanModelChanged += OnParentChanges;
            OffersService.OnFundingMethodChanged += OnParentChanges;
            // Copies the service's current state so the first render already shows the offers and
            // the selection.
            availableLoanModels = OffersService.AvailableLoanModels;
            selectedLoanModelId = OffersService.SelectedLoanModelId;

            display = true;
        }

        private async Task LoanSelected(AvailableLoanModel loanModel)
        {
            // Optimistic highlight: the clicked button is shown as active before the service call
            // completes.
            selectedLoanModelId = loanModel.LoanModelId;
            StateHasChanged();

            // The id the service returns replaces the optimistic one, so the highlight ends on
            // what the service accepted.
            selectedLoanModelId = await OffersService.UpdateLoanModel(loanModel);
        }

        void OnParentChanges(object sender, EventArgs ev)
        {
            // Re-reads both values, since a service change can replace the list as well as the
            // selection.
            availableLoanModels = OffersService.AvailableLoanModels;
            selectedLoanModelId = OffersService.SelectedLoanModelId;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SectionHeading>(0);
            builder.AddComponentParameter(1, "Index", SectionId.ToString());
            builder.AddComponentParameter(2, "Title", OffersStrings["select_a_loan_product"].Value);
            builder.AddComponentParameter(3, "IsActive", true);
            builder.CloseComponent();

            // Only the heading is emitted until display is set.
            if (!display)
            {
                return;
            }

            builder.OpenElement(4, "form");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container");
            builder.AddAttribute(8, "style", "text-align: center;");
            builder.AddAttribute(9, CssScope);

            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "style", "font-size: 1.5rem;");
            builder.AddAttribute(12, CssScope);
            builder.AddContent(13, OffersStrings["select_an_offer_below"].Value);
            builder.CloseElement();

            builder.OpenElement(14, "br");
            builder.AddAttribute(15, CssScope);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "style", "display: flex; justify-content: center; flex-wrap: wrap;");
            builder.AddAttribute(18, CssScope);

            // The same sequence numbers repeat for each offer, which Blazor allows because they
            // mark source positions, not items.
            foreach (var offer in availableLoanModels)
            {
                var buttonClass = "loan-selection-btn";
                // For example, with id 7 selected the matching offer's class becomes
                // "loan-selection-btn active".
                if (offer.LoanModelId == selectedLoanModelId)
                {
                    buttonClass += " active";
                }

                builder.OpenElement(19, "button");
                builder.AddAttribute(20, "style", "margin-bottom: .5rem;");
                builder.AddAttribute(21, "class", buttonClass);
                // type="button" stops a click from submitting the surrounding form.
                builder.AddAttribute(22, "type", "button");
                // The lambda captures this iteration's offer, so each button passes its own model.
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoanSelected(offer)));
                builder.AddAttribute(24, CssScope);

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "loan-name");
                builder.AddAttribute(27, CssScope);
                builder.AddContent(28, offer.LoanModelName);
                builder.CloseElement();

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "loan-amount");
                builder.AddAttribute(31, CssScope);
                // "c0" is currency with no decimals in the current culture, so 500 and 2500 read
                // as "$500 - $2,500" under en-US.
                builder.AddContent(32, offer.MinAmount.ToString("c0"));
                builder.AddContent(33, " - ");
                builder.AddContent(34, offer.MaxAmount.ToString("c0"));
                builder.CloseElement();

                builder.CloseElement();
            }

            // Closes the flex row, the container and the form, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
