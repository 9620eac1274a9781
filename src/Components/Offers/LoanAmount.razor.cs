/*
 * Renders the loan-details section of the offer page as a hand-built render tree and keeps it in
 * step with the shared OffersService. Five service events all route to one handler that clears the
 * pending-refresh flag and re-renders, and Dispose removes exactly those five subscriptions. While
 * a detail update runs, the section shows a spinner. Otherwise it shows the amount selector, an
 * update button, the loan-type view with its funding fees once details are loaded, and the
 * ancillary products list. Fee changes and product picks coming from children are turned into a
 * refresh request, a parent callback, or a call on the captured AncillaryProducts instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Offers.LoanDetails;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers
{
    public class LoanAmount : ComponentBase, IDisposable
    {
        /// <summary>
        /// Scope attribute written onto every element below so the component's isolated styles
        /// match them.
        /// </summary>
        private const string CssScope = "b-gyls91jyg4";

        //
        // Properties
        //
        AvailableLoanModel? selectedLoanModel => OffersService?.SelectedLoanModel;

        /// <summary>
        /// Reads as false while the service is not injected, so the details block stays hidden
        /// instead of throwing.
        /// </summary>
        bool isDetailsVisible => OffersService?.HasLoadedDetails ?? false;

        /// <summary>
        /// Details can only be fetched by the button before they have loaded; after that it also
        /// needs RequiresRefresh.
        /// </summary>
        bool updateDetailsEnabled => !isDetailsVisible;
        /// <summary>
        /// The button is hidden while the service reports an update in progress, so a second update
        /// cannot be started from it.
        /// </summary>
        bool updateDetailsVisible => !(OffersService?.IsDetailsUpdating ?? false);

        [Parameter]
        public EventCallback<int> OnAncillaryProductOfferSelection { get; set; }

        [Parameter]
        public EventCallback OnAncillaryProductIsVisible { get; set; }

        [Parameter]
        public EventCallback OnFeeChanged { get; set; }

        [Parameter]
        public int SectionId { get; set; }

        [Inject]
        IStringLocalizer<OffersStrings> OffersStrings { get; set; }

        [Inject]
        OffersService OffersService { get; set; }

        bool loading = false;
        /// <summary>
        /// Set by a fee change inside the loaded details to re-enable the update button; any
        /// service event clears it again.
        /// </summary>
        public bool RequiresRefresh = false;

        /// <summary>
        /// Filled by the reference capture when AncillaryProducts renders, and stays null until
        /// that first render.
        /// </summary>
        AncillaryProducts AncillaryProductsComponent;



        //
        // Methods
        //
        protected override async Task OnInitializedAsync()
        {
            // All five events share one handler; Dispose must detach the same five, or the service
            // keeps this component alive and calls it after removal.
            OffersService.OnLoanModelChanged += OnParentChanges;
            OffersService.OnFundingMethodChanged += OnParentChanges;
            OffersService.OnSelectedAmountChanged += OnParentChanges;
            OffersService.OnLoanValuesChanged += OnParentChanges;
            OffersService.OnLoanValuesChanging += OnParentChanges;
        }

        /// <summary>
        /// Renders twice around the service call: first with the spinner in place of the form, then
        /// with the form and the results.
        /// </summary>
        private async Task UpdateLoanDetails()
        {
            loading = true;
            StateHasChanged();

            await OffersService.UpdateLoanDetails();

            loading = false;
            StateHasChanged();
        }

        void OnParentChanges(object sender, EventArgs ev)
        {
            // A service-side change counts as fresh data, so a pending fee-driven refresh is
            // dropped before re-rendering.
            RequiresRefresh = false;
            StateHasChanged();
        }

        private async Task OnIsVisible()
        {
            await OnAncillaryProductIsVisible.InvokeAsync(this);
        }

        private async Task OnOfferSelection()
        {
            await OnAncillaryProductOfferSelection.InvokeAsync();
        }

        private async Task OnProductPickerClose()
        {
            // Closing the picker resets the service's ancillary product index to 0 before
            // reloading, so the details are recomputed for that index.
            OffersService.AncillaryProductIndex = 0;
            await UpdateLoanDetails();
        }

        private async Task OnProductSelected(uint feeId)
        {
            // A product chosen before AncillaryProducts has rendered once is ignored, because
            // there is no reference to call yet.
            if (AncillaryProductsComponent != null)
            {
                AncillaryProductsComponent.SelectProduct(feeId);
            }
        }

        private async Task OnFeeChange()
        {
            // No StateHasChanged is needed here, because the callback was created with this
            // component as receiver and Blazor re-renders it after the handler.
            RequiresRefresh = true;
            await OnFeeChanged.InvokeAsync();
        }

        /// <summary>
        /// Mirrors the subscriptions made in OnInitializedAsync one for one.
        /// </summary>
        public void Dispose()
        {
            OffersService.OnLoanModelChanged -= OnParentChanges;
            OffersService.OnFundingMethodChanged -= OnParentChanges;
            OffersService.OnSelectedAmountChanged -= OnParentChanges;
            OffersService.OnLoanValuesChanged -= OnParentChanges;
            OffersService.OnLoanValuesChanging -= OnParentChanges;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diff can match frames between
            // renders; reordering them changes how updates are applied.
            builder.OpenComponent<SectionHeading>(0);
            builder.AddComponentParameter(1, "Index", SectionId.ToString());
            builder.AddComponentParameter(2, "Title", OffersStrings["loan_details"].Value);
            builder.AddComponentParameter(3, "IsActive", true);
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container");
            builder.AddAttribute(6, "style", "border: 1px solid lightgray; border-radius: 0 0 4px 4px; margin-bottom: 0.5rem; padding: 0.5rem;");
            builder.AddAttribute(7, CssScope);

            // While loading, the spinner replaces the whole inner block, including
            // AncillaryProducts.
            if (loading)
            {
                builder.OpenComponent<LoadingSpinner>(8);
                builder.AddComponentParameter(9, "After", (RenderFragment)(loaderBuilder =>
                    loaderBuilder.AddContent(10, OffersStrings["updating_loan_details"].Value)));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "style", "text-align: center;");
                builder.AddAttribute(13, CssScope);

                builder.OpenComponent<AmountSelector>(14);
                // Pressing Enter in the amount selector runs the same update as the button.
                builder.AddComponentParameter(15, "EnterPressed", EventCallback.Factory.Create<bool>(this, UpdateLoanDetails));
                builder.CloseComponent();

                if (updateDetailsVisible)
                {
                    builder.OpenComponent<TelerikButton>(16);
                    builder.AddComponentParameter(17, "Class", "btn offer-btn");
                    builder.AddComponentParameter(18, "ButtonType", ButtonType.Button);
                    // && binds tighter than ||, so this reads RequiresRefresh || (not loaded &&
                    // valid amount). For example, with details loaded and a fee just changed the
                    // button is enabled, and before loading it is enabled only for a valid amount.
                    builder.AddComponentParameter(19, "Enabled", RequiresRefresh || updateDetailsEnabled && OffersService.IsValidAmount);
                    builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateLoanDetails));
                    builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(buttonBuilder =>
                        buttonBuilder.AddContent(22, OffersStrings["update_loan_details"].Value)));
                    builder.CloseComponent();
                }

                if (isDetailsVisible)
                {
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, CssScope);

                    // selectedLoanModel is dereferenced without a null check, so loaded details
                    // rely on a model being selected in the service.
                    if (selectedLoanModel.LoanClassType == LoanClassType.Installment || selectedLoanModel.LoanClassType == LoanClassType.Title)
                    {
                        builder.OpenComponent<InstallmentTitle>(25);
                        builder.AddComponentParameter(26, "OnFeeChange", EventCallback.Factory.Create(this, OnFeeChange));
                        builder.AddComponentParameter(27, "OnProductSelected", EventCallback.Factory.Create<uint>(this, OnProductSelected));
                        builder.CloseComponent();
                    }
                    else if (selectedLoanModel.LoanClassType == LoanClassType.LineOfCredit)
                    {
                        builder.OpenComponent<LOC>(28);
                        builder.CloseComponent();
                    }
                    else if (selectedLoanModel.LoanClassType == LoanClassType.Payday)
                    {
                        builder.OpenComponent<Payday>(29);
                        builder.CloseComponent();
                    }
                    else
                    {
                        // Any other loan class type falls through to a localized notice in place
                        // of a details view.
                        builder.OpenElement(30, "label");
                        builder.AddAttribute(31, CssScope);
                        builder.AddContent(32, OffersStrings["no_valid_loan_model_selected"].Value);
                        builder.AddContent(33, ".");
                        builder.CloseElement();
                    }

                    builder.CloseElement();

                    builder.OpenElement(34, "div");
                    builder.AddAttribute(35, CssScope);
                    // Funding fees appear under every loan type view once details are loaded.
                    builder.OpenComponent<FundingFees>(36);
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.OpenComponent<AncillaryProducts>(37);
                builder.AddComponentParameter(38, "OnIsVisible", EventCallback.Factory.Create(this, OnIsVisible));
                builder.AddComponentParameter(39, "OnOfferSelection", EventCallback.Factory.Create(this, OnOfferSelection));
                builder.AddComponentParameter(40, "OnProductPickerClose", EventCallback.Factory.Create(this, OnProductPickerClose));
                // Each render of the tree re-captures the reference, and OnProductSelected relies
                // on it.
                builder.AddComponentReferenceCapture(41, component => AncillaryProductsComponent = (AncillaryProducts)component);
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
