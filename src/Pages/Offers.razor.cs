/*
 * Renders the loan-offer step of an application and submits the customer's choice.
 * OnInitializedAsync loads the profile and the application's offer data through OffersService,
 * works out the numbering of the page sections, and only then sets display, so BuildRenderTree
 * switches from a spinner to the sections. The child sections change shared state in
 * OffersService, whose events all lead to OnParentChanges, which refreshes the cached funding
 * list, autopay flag and submit-button state. Pressing submit runs SubmitOffer, which checks
 * amount, autopay and customer eligibility before SubmitSelection builds an
 * ApplicationSubmitRequest, posts it and sends the customer on to the next destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Offers;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Lms.Api.Enumeration.LoanApplication;
using Zenlaria.Shared.Api.Models;
using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;
using Zenlaria.Shared.Api.Models.CustomerPortal.Loan;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages;

/// <summary>
/// Offers page that allows a customer to pick a offer and funding amount to continue the loan application process.
/// </summary>
[Route("/loan-application/{AppId:guid}/offers")]
public class Offers : ComponentBase, IDisposable
{
    /// <summary>
    /// Route value bound from the URL; passed to OffersService and to every provider call as the
    /// application key.
    /// </summary>
    [Parameter]
    public Guid AppId { get; set; }

    [Inject]
    private OffersService OffersService { get; set; }

    [Inject]
    private IProfileProvider ProfileProvider { get; set; }

    [Inject]
    private OffersProvider OffersProvider { get; set; }

    [Inject]
    private SessionContext SessionContext { get; set; }

    [Inject]
    private IStringLocalizer<OffersStrings> OffersStrings { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IHandoffProvider HandoffProvider { get; set; }

    [Inject]
    private LoanApplicationService LoanApplicationService { get; set; }

    [Inject]
    private IProfileService ProfileService { get; set; }
    
    /// <summary>
    /// Shown under the buttons; cleared on every service change and at the start of each submit
    /// attempt.
    /// </summary>
    private string errorMessage = string.Empty;
    /// <summary>
    /// False shows only the loading spinner; set true at the end of a successful initial load and
    /// again when a submit check stops the submission.
    /// </summary>
    private bool display;
    /// <summary>
    /// Set once the loan amount section reports an ancillary offer; from then on submit also needs
    /// a selected ancillary offer.
    /// </summary>
    private bool isAncillaryProductsOfferVisible;
    private CustomerProfile customer;
    private bool submitEnabled;
    private List<FundingMethod> fundingMethodsList;
    private bool preventAutoPay;
    /// <summary>
    /// Section numbers passed to the child sections as SectionId; OnInitializedAsync renumbers them
    /// when a refinance payment step appears or the funding step is hidden, and 0 marks a section
    /// that is not rendered in that layout.
    /// </summary>
    private int loanSelectionSectionId = 1;
    private int fundingMethodsSectionId = 2;
    private int loanAmountSectionId = 3;
    private int automaticPaymentsSectionId = 4;
    private bool displayAutopayRequired;
    
    /// <summary>
    /// Non-null when the application refinances an existing loan; this adds the refinance payment
    /// step to the page.
    /// </summary>
    private uint? refinanceLoanId;
    private LoanCard refinanceLoanDetails;
    private int refinancePaymentSectionId;
    private int refinanceDisbursementSectionId;
    /// <summary>
    /// Amount due on the existing loan before refinancing; at or below zero the refinance payment
    /// step is dropped.
    /// </summary>
    private decimal requiredPaymentAmount;

    // Loading component
    private string loaderMessage = string.Empty;



    /// <summary>
    /// Removes the same six handlers added in OnInitializedAsync, so the service no longer calls
    /// OnParentChanges and StateHasChanged on this page once it is disposed.
    /// </summary>
    public void Dispose()
    {
        OffersService.OnLoanModelChanged -= OnParentChanges;
        OffersService.OnRefinancePaymentMethodChanged -= OnParentChanges;
        OffersService.OnCashToCustomerChanged -= OnParentChanges;
        OffersService.OnLoanValuesChanged -= OnParentChanges;
        OffersService.OnLoanValuesChanging -= OnParentChanges;
        OffersService.OnSelectedAmountChanged -= OnParentChanges;
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribed before any await so changes raised while the initial data is loading already
        // reach this page.
        OffersService.OnLoanModelChanged += OnParentChanges;
        OffersService.OnRefinancePaymentMethodChanged += OnParentChanges;
        OffersService.OnCashToCustomerChanged += OnParentChanges;
        OffersService.OnLoanValuesChanged += OnParentChanges;
        OffersService.OnLoanValuesChanging += OnParentChanges;
        OffersService.OnSelectedAmountChanged += OnParentChanges;

        customer = await ProfileProvider.GetCustomerProfile();
        SessionContext.SetCustomer(customer);

        // When the initial data can't be loaded the method returns with display still false, so
        // the page keeps showing the spinner with an empty message.
        if (!await OffersService.GetInitialData(AppId))
        {
            return;
        }


        refinanceLoanId = OffersService.RefinanceLoanId;
        if (refinanceLoanId != null)
        {
            refinanceLoanDetails = OffersService.RefinanceLoanDetails;

            // Refinance layout: the refinance payment step comes first and pushes every other
            // section down by one.
            refinancePaymentSectionId = 1;
            loanSelectionSectionId = 2;
            fundingMethodsSectionId = 3;
            loanAmountSectionId = 4;
            automaticPaymentsSectionId = 5;

            // Only card payment methods are kept for the refinance payment, and the first
            // remaining card is preselected in OffersService.
            var availablePaymentMethodList = await OffersProvider.GetAvailablePaymentMethods(OffersService.SelectedLoanModelId.Value, OffersService.AppId.Value, 0);
            var paymentList = availablePaymentMethodList.AvailablePaymentMethodList;

            if (paymentList is { Count: > 0 })
            {
                // Iterates a copy made by ToList so entries can be removed from paymentList inside
                // the loop.
                foreach (var payment in paymentList.ToList())
                {
                    if (payment.PaymentType != PaymentType.Card)
                    {
                        paymentList.Remove(payment);
                    }
                }

                if (paymentList is {Count: > 0})
                {
                    OffersService.SetRefinancePaymentMethod(paymentList[0]);
                }
            }

            var loanEstimate = await OffersProvider.GetRequiredPayment(refinanceLoanDetails.LoanHeaderId, 0);
            requiredPaymentAmount = loanEstimate.PaymentAmountRequiredToRefinance;

            // Nothing has to be paid on the existing loan, so the refinance payment step is
            // numbered 0 and the other sections fall back to 1 to 4.
            if (requiredPaymentAmount <= 0)
            {
                refinancePaymentSectionId = 0;
                loanSelectionSectionId = 1;
                fundingMethodsSectionId = 2;
                loanAmountSectionId = 3;
                automaticPaymentsSectionId = 4;
            }
        }

        fundingMethodsList = OffersService.FundingMethodsList;
        // With RefinanceFromLoan among the funding methods the funding step is not rendered and
        // gets 0. Example: a refinance numbers refinance payment 1, loan selection 2, loan amount
        // 3, automatic payments 4; without a refinance loan it is 1, 2, 3. This runs after the
        // required-payment check and sets the refinance payment number to 1 either way.
        if (fundingMethodsList is { Count: > 0 } && fundingMethodsList.Any(x => x.FundingType == FundingType.RefinanceFromLoan))
        {
            if (refinanceLoanId != null)
            {
                refinancePaymentSectionId = 1;
                loanSelectionSectionId = 2;
                fundingMethodsSectionId = 0;
                loanAmountSectionId = 3;
                automaticPaymentsSectionId = 4;
            }
            else
            {
                loanSelectionSectionId = 1;
                fundingMethodsSectionId = 0;
                loanAmountSectionId = 2;
                automaticPaymentsSectionId = 3;
            }
        }

        submitEnabled = IsSubmitEnabled();

        preventAutoPay = OffersService.PreventAutoPay;

        // Set last so the first full render sees the final section numbers and lists.
        display = true;
    }

    /// <summary>
    /// Handler for every OffersService change event; it re-reads the service values this page
    /// caches and re-renders, clearing any error left from an earlier submit.
    /// </summary>
    private void OnParentChanges(object sender, EventArgs ev)
    {
        errorMessage = string.Empty;
        fundingMethodsList = OffersService.FundingMethodsList;
        preventAutoPay = OffersService.PreventAutoPay;
        submitEnabled = IsSubmitEnabled();

        StateHasChanged();
    }

    /// <summary>
    /// Cancel action. Asks for a handoff link to the customer portal's home; if the handoff returns
    /// no token or URL it does a full reload of the portal home instead. Any failure sends the
    /// browser to whatever URL was built so far, which is empty if the URL lookup itself threw.
    /// </summary>
    private async void GoHome()
    {
        var customerPortalUrl = string.Empty;
        try
        {
            var customerPortalProductUrl = await ProfileService.GetCustomerPortalProductUrl();
            customerPortalUrl = customerPortalProductUrl + "/home";
            if (string.IsNullOrWhiteSpace(customerPortalUrl))
            {
                throw new Exception("No customer portal url was found");
            }

            // Only the Authority (host and port) of the portal URL is passed to the handoff,
            // together with the path.
            var customerPortalUri = new Uri(customerPortalUrl);

            var result = await HandoffProvider.CreateHandOff(customerPortalUri.Authority, "/home");
            if (result?.Token != null && result.HandoffUrl != null)
            {
                NavigationManager.NavigateTo(result.HandoffUrl, false);
            }
            else
            {
                NavigationManager.NavigateTo(customerPortalUrl + "/", true);
            }
        }
        catch (Exception)
        {
            NavigationManager.NavigateTo(customerPortalUrl, false);
        }
    }

    /// <summary>
    /// Entry point for the submit button. It hides the page behind the "submitting_application"
    /// spinner, then ends in one outcome: an amount error, an autopay-required notice, the full
    /// submission, or the error page when the customer may not apply.
    /// </summary>
    private async Task SubmitOffer()
    {
        errorMessage = string.Empty;
        loaderMessage = OffersStrings["submitting_application"];
        display = default;
        displayAutopayRequired = default;

        // The chosen funding method needs autopay but it is not selected; the flag is also pushed
        // to OffersService so the sections can show it.
        if (OffersService.SelectedFundingMethod.RequireEnrollAutomaticPayments && !OffersService.IsAutoPay)
        {
            displayAutopayRequired = true;
            OffersService.SetDisplayAutopayRequired(true);
        }

        // The amount check comes first and the eligibility call is made only for a valid amount;
        // with autopay missing the call still runs, but the autopay notice wins over both
        // submission and the error page.
        if (!OffersService.IsValidAmount)
        {
            errorMessage = OffersStrings["amount_selection_error"];
        }
        else if (await OffersProvider.GetCustomerValidForLoanApply() && !displayAutopayRequired)
        {
            // SubmitSelection is not awaited; its checks before the first await run synchronously,
            // so an error they set is already in errorMessage when the last line of this method
            // runs.
            SubmitSelection();
        }
        else if (displayAutopayRequired)
        {
            display = true;
        }
        else
        {
            NavigationManager.NavigateTo("/error", false);
        }

        // A check that stopped the submission shows the page again, with its message.
        display = display || !string.IsNullOrEmpty(errorMessage);
    }

    /// <summary>
    /// Validates the selection, then saves consents, builds the ApplicationSubmitRequest and
    /// redirects based on the submit response. Each failed check sets errorMessage and returns
    /// before any server call.
    /// </summary>
    private async void SubmitSelection()
    {
        const int LoanAmountModifier = 1;

        // Needs a positive loan model id and loan amount, which are later cast to uint and decimal
        // for the request.
        if (OffersService.SelectedLoanModelId is null or <= 0 || OffersService.LoanAmount is null or <= 0)
        {
            errorMessage = OffersStrings["no_loan_selected"];
            return;
        }

        // Submit stays disabled from here on until a later IsSubmitEnabled call, such as one from
        // a service change event, turns it back on.
        submitEnabled = false;
        StateHasChanged();

        if (OffersService.SelectedLoanModel.LoanClassType == LoanClassType.Draw)
        {
            var isValidDraw = false;
            // A draw passes when the customer chose no draw, or when it is at least
            // MinimumDrawAmount, at most LoanAmount and a multiple of LoanAmountModifier; && binds
            // tighter than ||, so IsNoDraw alone is enough. Example: minimum 50, loan 500, draw
            // 600 fails, draw 200 passes.
            if (OffersService.IsNoDraw == true || OffersService.DrawAmount >= OffersService.LoanValues.MinimumDrawAmount 
                && OffersService.DrawAmount <= OffersService.LoanAmount 
                && OffersService.DrawAmount % LoanAmountModifier == 0)
            {
                isValidDraw = true;
            }

            // The second check also needs a positive draw unless no draw was chosen; a draw of 0
            // fails here even when the minimum is 0.
            if (OffersService.LoanValues != null)
            {
                if (isValidDraw && (OffersService.DrawAmount > 0 || OffersService.IsNoDraw == true))
                {
                    isValidDraw = true;
                }
                else
                {
                    isValidDraw = false;
                    errorMessage = OffersStrings["draw_is_invalid"];
                    return;
                }
            }
        }

        // When any fee has a positive amount, a funding method fee must be chosen; the message is
        // appended to errorMessage.
        if (OffersService.Fees?.Where(f => f.FeeAmount > 0).Count() > 0 && OffersService.SelectedFundingMethodFee == null)
        {
            errorMessage += OffersStrings["funding_fee_invalid"];
            return;
        }

        DisbursementType? selectedDisbursementType = null;
        // Maps the funding type to the disbursement type sent to the server; a refinance from the
        // loan disburses nothing, and any other funding type leaves it null.
        switch (OffersService.SelectedFundingMethod.FundingType)
        {
            case FundingType.Check:
                selectedDisbursementType = DisbursementType.Check;
                break;
            case FundingType.Ach:
                selectedDisbursementType = DisbursementType.Ach;
                break;
            case FundingType.Cash:
                selectedDisbursementType = DisbursementType.Cash;
                break;
            case FundingType.ExternalCheck:
                selectedDisbursementType = DisbursementType.ExternalCheck;
                break;
            case FundingType.RefinanceFromLoan:
                selectedDisbursementType = DisbursementType.NoDisbursement;
                break;
        }
        

        //save consent docs attached to offers selected
		try
        {
            //save consent docs of loan selected
            await OffersProvider.SaveConsentDocs(AppId.ToString());
			
			//opt-in for texting for business (if it was checked)
			await OffersProvider.CustomerBusinessOptIn(AppId.ToString());
        }
        catch
        {
            // A failed consent save or opt-in ends on the error page before the application is
            // submitted.
            NavigationManager.NavigateTo("/error", false);
            return;
        }

        // Refinance object
        List<LoanRefinance> refinanceLoanItems = new List<LoanRefinance>();
        // Only refinances add a LoanRefinance entry for the existing loan; its payment fields are
        // filled only when a refinance payment is due, otherwise an empty LoanRefinancePayment is
        // sent.
        if (OffersService.RefinanceLoanId != null)
        {
            var refinancePayment = new LoanRefinancePayment();

            if (OffersService.RefinancePayment > 0)
            {
                refinancePayment.Amount = OffersService.RefinancePayment;
                refinancePayment.PaymentDate = DateTime.Today;
                refinancePayment.PaymentMethod = PaymentMethod.OpenRefinancePayment;
                refinancePayment.BankId = 0;
                // CardId is the PaymentId of the refinance payment method held in OffersService.
                refinancePayment.CardId = (uint)OffersService.SelectedRefinancePaymentMethod.PaymentId;
            }

            var refinanceLoanItem = new LoanRefinance
                                    {
                                        HeaderId = (uint)OffersService.RefinanceLoanId,
                                        LoanModelId = (uint)OffersService.SelectedLoanModelId,
                                        StoreId = 0,
                                        Payment = refinancePayment
                                    };

            refinanceLoanItems.Add(refinanceLoanItem);
        }

        // Construct the loan application object
        var appRequest = new ApplicationSubmitRequest
                         {
                             DisbursementType = selectedDisbursementType,
                             DisbursementId = (uint)OffersService.SelectedFundingMethod.FundingId,
                             LoanModelId = (uint)OffersService.SelectedLoanModelId,
                             IsAutoPay = OffersService.IsAutoPay,
                             DrawAmount = OffersService.DrawAmount,
                             PaymentMethodId = OffersService.SelectedPaymentMethod == null
                                                   ? null
                                                   : (uint)OffersService.SelectedPaymentMethod.PaymentId,
                             PaymentType = OffersService.SelectedPaymentMethod != null ? OffersService.SelectedPaymentMethod.PaymentType : PaymentType.Undetermined,
                             FundingMethod = OffersService.FundingMethod,
                             LoanAmount = (decimal)OffersService.LoanAmount,
                             RefinanceData = OffersService.RefinanceLoanId != null ? refinanceLoanItems : null,
                             OptionalFeeIds = OffersService.GetSelectedAncillaryFeeIds() //ancillary products
                         };

        // The request above sends a null PaymentMethodId and PaymentType.Undetermined when no
        // payment method is selected, and null RefinanceData outside a refinance.
        try
        {
            var response = await OffersProvider.SubmitApplication(AppId.ToString(), appRequest);
            // A null response falls through to the error page below.
            if (response != null)
            {
                var customerPortalProductUrl = await ProfileService.GetCustomerPortalProductUrl();
                var customerPortalUri = new Uri(customerPortalProductUrl);

                // Associates who have a retail portal URL go straight to the retail portal home;
                // every other user is handed off to the customer portal.
                var retailPortalUrl = SessionContext?.RelatedProducts?.RetailPortalUrl;
                if (!string.IsNullOrWhiteSpace(retailPortalUrl) &&
                    (SessionContext.UserKind != null && SessionContext.UserKind == UserKind.Associate))
                {
                    NavigationManager.NavigateTo(retailPortalUrl + "/home", false);
                    return;
                }

                // A positive check for this log entry takes priority over the destinations below
                // and routes through the lexisnexis page with the e-sign link, application and
                // loan id.
                if (await OffersProvider.CheckSASLogForOTPResponse(AppId.ToString()))
                {
                    var returnUrl = $"/lexisnexis?eSignUrl={response.ESignUrl}&appId={AppId}&loanId={response.LoanHeaderId}";
                    var result = await HandoffProvider.CreateHandOff(customerPortalUri.Authority, returnUrl);
                    NavigationManager.NavigateTo(result.HandoffUrl, false);
                    return;
                }

                // Without an e-sign URL the customer is handed off to document upload; otherwise
                // the browser goes to the e-sign URL with the handoff link as returnUrl, and that
                // link leads to banking information instead of document upload when the preferred
                // banking provider is "Plaid".
                if (response.ESignUrl == string.Empty)
                {
                    var returnUrl = "/document-requests/upload";
                    var result = await HandoffProvider.CreateHandOff(customerPortalUri.Authority, returnUrl);
                    NavigationManager.NavigateTo(result.HandoffUrl, false);
                    return;
                }
                else
                {
                    var returnUrl = "/document-requests/upload";
                    var preferredBankingProvider = await OffersProvider.GetPreferredBankingProvider();
                    if (preferredBankingProvider.Value == "Plaid")
                    {
                        returnUrl = "/banking-information";
                    }
                    var result = await HandoffProvider.CreateHandOff(customerPortalUri.Authority, returnUrl);

                    NavigationManager.NavigateTo(response.ESignUrl + "&returnUrl=" + result.HandoffUrl, false);
                    return;
                }
            }

            NavigationManager.NavigateTo("/error", false);
            
        }
        catch (Exception)
        {
            // Any exception during submission or routing, including a failed handoff, ends on the
            // error page.
            NavigationManager.NavigateTo("/error", false);
        }

    }

    /// <summary>
    /// Callback from the LoanAmount section when an ancillary offer is chosen; recomputes the
    /// submit state.
    /// </summary>
    private void OnAncillaryProductOfferSelection()
    {
        submitEnabled = IsSubmitEnabled();
    }

    /// <summary>
    /// Callback when the ancillary offer appears. It can only turn submit off: an enabled button
    /// becomes disabled while no ancillary selection exists, and a disabled one stays disabled.
    /// </summary>
    private void OnAncillaryProductIsVisible()
    {
        isAncillaryProductsOfferVisible = true;
        if (submitEnabled)
        {
            submitEnabled = IsSubmitEnabledForAncillaryProducts();
        }
    }

    /// <summary>
    /// Fee changes in the LoanAmount section re-run the full submit check.
    /// </summary>
    private void OnFeeChange()
    {
        submitEnabled = IsSubmitEnabled();
    }

    /// <summary>
    /// Submit is enabled only when the loan model, funding methods, loan values and loan amount are
    /// present, the details have loaded, the amount is valid, any visible ancillary offer has a
    /// selection, and the LoanAmount section does not ask for a refresh.
    /// </summary>
    private bool IsSubmitEnabled()
    {
        if (OffersService.SelectedLoanModel != null
                && OffersService.FundingMethodsList != null
                && OffersService.LoanValues != null)
        {
            if (OffersService.LoanAmount != null
                && OffersService.HasLoadedDetails
                && OffersService.IsValidAmount
                && IsSubmitEnabledForAncillaryProducts()
                )
            {
                // loanDetails stays null until the LoanAmount section has rendered, and then this
                // refresh check is skipped.
                if (loanDetails != null && loanDetails.RequiresRefresh == true)
                {
                    return false;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// While no ancillary offer has been shown this passes; once shown it needs a selection in
    /// OffersService.
    /// </summary>
    private bool IsSubmitEnabledForAncillaryProducts()
    {
        if (isAncillaryProductsOfferVisible)
        {
            if (OffersService.AncillaryProductOfferSelection != null)
            {
                return true;
            }

            return false;
        }

        return true;

    }

    /// <summary>
    /// Reference to the rendered LoanAmount section, captured in BuildRenderTree and read by
    /// IsSubmitEnabled.
    /// </summary>
    private LoanAmount loanDetails;

    /// <summary>
    /// Render tree built by hand; the sequence numbers are fixed literals so the diff can match
    /// elements between renders, and they must stay constant and unique.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // During the first load and a running submission only the spinner is drawn, with
        // loaderMessage as its content.
        if (!display)
        {
            builder.OpenComponent<LoadingSpinner>(0);
            builder.AddAttribute(1, "After", (RenderFragment)(loader => loader.AddContent(2, loaderMessage)));
            builder.CloseComponent();
            return;
        }

        // Offers are hidden only in a refinance with a payment due and no refinance payment method
        // yet, so the refinance payment step has to be completed first.
        var showOffers = refinanceLoanId == null
                         || OffersService.SelectedRefinancePaymentMethod != null
                         || requiredPaymentAmount <= 0;

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "container loan-application-container");

        // Page title
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "page-title");
        builder.OpenElement(14, "h1");
        builder.AddContent(15, OffersStrings["congratulations"].Value);
        builder.AddContent(16, "!");
        builder.CloseElement();
        builder.OpenElement(17, "h1");
        builder.AddContent(18, OffersStrings["pending_loan_approval"].Value);
        builder.AddContent(19, ".");
        builder.CloseElement();
        builder.CloseElement();

        if (refinanceLoanId != null && requiredPaymentAmount > 0)
        {
            builder.OpenComponent<RefinancePayment>(20);
            builder.AddAttribute(21, "SectionId", refinancePaymentSectionId);
            builder.CloseComponent();
        }

        if (showOffers)
        {
            builder.OpenComponent<LoanSelection>(22);
            builder.AddAttribute(23, "SectionId", loanSelectionSectionId);
            builder.CloseComponent();

            // The funding methods step is left out when RefinanceFromLoan is among the methods,
            // matching the 0 section number set during initialization.
            if (fundingMethodsList is { Count: > 0 } && !fundingMethodsList.Any(x => x.FundingType == FundingType.RefinanceFromLoan))
            {
                builder.OpenComponent<FundingMethods>(24);
                builder.AddAttribute(25, "SectionId", fundingMethodsSectionId);
                builder.CloseComponent();
            }

            // The amount and autopay sections need at least one funding method; autopay is also
            // left out when the service prevents it.
            if (fundingMethodsList is { Count: > 0 })
            {
                builder.OpenComponent<LoanAmount>(26);
                builder.AddAttribute(27, "SectionId", loanAmountSectionId);
                builder.AddAttribute(28, "OnAncillaryProductOfferSelection", EventCallback.Factory.Create<int>(this, OnAncillaryProductOfferSelection));
                builder.AddAttribute(29, "OnAncillaryProductIsVisible", EventCallback.Factory.Create(this, OnAncillaryProductIsVisible));
                builder.AddAttribute(30, "OnFeeChanged", EventCallback.Factory.Create(this, OnFeeChange));
                // Keeps the reference that IsSubmitEnabled reads for RequiresRefresh.
                builder.AddComponentReferenceCapture(31, component => loanDetails = (LoanAmount)component);
                builder.CloseComponent();

                if (!preventAutoPay)
                {
                    builder.OpenComponent<AutomaticPayments>(32);
                    builder.AddAttribute(33, "SectionId", automaticPaymentsSectionId);
                    builder.CloseComponent();
                }
            }
        }

        // Buttons
        builder.OpenElement(34, "div");

        builder.OpenComponent<Telerik.Blazor.Components.TelerikButton>(35);
        builder.AddAttribute(36, "Class", "btn btn-light");
        // Cancel runs GoHome, which leaves the page through the portal handoff.
        builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(content => content.AddContent(39, OffersStrings["cancel"].Value)));
        builder.CloseComponent();

        // Submit appears only with the offers and when CashToCustomer is not negative; its Enabled
        // state is the cached submitEnabled.
        if (showOffers && OffersService.CashToCustomer >= 0)
        {
            builder.OpenComponent<Telerik.Blazor.Components.TelerikButton>(40);
            builder.AddAttribute(41, "Class", "btn btn-light btn-primary float-end");
            builder.AddAttribute(42, "Enabled", submitEnabled);
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitOffer));
            builder.AddAttribute(44, "ChildContent", (RenderFragment)(content => content.AddContent(45, OffersStrings["submit"].Value)));
            builder.CloseComponent();
        }

        builder.CloseElement();

        // Error message
        builder.OpenElement(46, "div");
        // errorMessage is rendered even when empty, so the label is always present.
        builder.OpenElement(47, "label");
        builder.AddAttribute(48, "class", "offers-error");
        builder.AddContent(49, errorMessage);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
