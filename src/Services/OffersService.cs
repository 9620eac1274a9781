using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Shared.Api.Models;
using Zenlaria.Shared.Api.Models.CustomerPortal.Loan;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers.DecisionEngine;
using Zenlaria.Shared.Api.Models.Loan;
using Zenlaria.Shared.Api.Models.LoanModel.AncillaryProducts;
using Zenlaria.Shared.Api.Models.LoanModel;
using Zenlaria.Shared.Api.Models.System;
using FundingMethodEnum = Zenlaria.Shared.Api.Models.CustomerPortal.FundingMethod;
using FundingMethod = Zenlaria.Shared.Api.Models.CustomerPortal.Offers.FundingMethod;

namespace Zenlaria.Lms.App.LoanApplication.UI.Services
{
    public class OffersService
    {
        private readonly OffersProvider offersProvider;
        private readonly NavigationManager navigationManager;
        private readonly SessionContext sessionContext;
        private readonly LoanApplicationService loanApplicationService;
        private readonly IHandoffProvider handoffProvider;
        private readonly AppJavascript appJavascript;
        private readonly AncillaryProductsProvider ancillaryProductsProvider;
        private readonly IProfileService profileService;
        private Guid appId;
        private List<AvailableLoanModel> availableLoanModels;
        private AvailableLoanModel selectedLoanModel;
        private int? selectedLoanModelId;
        private bool isAddCardDisabled;
        private List<FundingMethod> fundingMethodsList;
        private FundingMethod selectedFundingMethod;
        private FundingMethodEnum? fundingMethod;
        private List<FundingMethodFeeModel> fees;
        private FundingMethodFeeModel selectedFundingMethodFee;
        private decimal? loanAmount;
        private decimal? minAmount;
        private decimal? maxAmount;
        private List<decimal> amounts = new();
        private LoanValues loanValues;
        private List<MinMaxRange> ranges = new();
        private decimal? drawAmount;
        private decimal? drawMinimum;
        private bool isNoDraw;
        private bool isAutoPay;
        private DecisionOffer[] offers = null;
        private PaymentTypeModel selectedPaymentMethod;
        private PaymentTypeModel selectedRefinancePaymentMethod;
        private bool preventAutoPay;
        private bool isValidAmount = true;
        private uint? refinanceLoanId;
        private LoanCard refinanceLoanDetails;
        private decimal refinancePayment;
        private decimal oldLoanPayoff;
        private decimal cashToCustomer;
        private bool hasLoadedDetails;
        private bool isDetailsUpdating;
        private bool displayAutopayRequired;

        public OffersService(OffersProvider offersProvider, NavigationManager navigationManager, SessionContext sessionContext, LoanApplicationService loanApplicationService, IHandoffProvider handoffProvider, AppJavascript appJavascript, AncillaryProductsProvider ancillaryProductsProvider, IProfileService profileService)
        {
            this.offersProvider = offersProvider ?? throw new ArgumentNullException(nameof(offersProvider));
            this.navigationManager = navigationManager ?? throw new ArgumentNullException(nameof(navigationManager));
            this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            this.loanApplicationService = loanApplicationService ?? throw new ArgumentNullException(nameof(loanApplicationService));
            this.handoffProvider = handoffProvider ?? throw new ArgumentNullException(nameof(handoffProvider));
            this.appJavascript = appJavascript ?? throw new ArgumentNullException(nameof(appJavascript));
            this.ancillaryProductsProvider = ancillaryProductsProvider ?? throw new ArgumentNullException(nameof(ancillaryProductsProvider));
            this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
        }

        /// <summary>
        /// Event for LoanModel changes.
        /// </summary>
        public event EventHandler<EventArgs> OnLoanModelChanged;

        /// <summary>
        /// Event for FundingMethod changes.
        /// </summary>
        public event EventHandler<EventArgs> OnFundingMethodChanged;

        /// <summary>
        /// Event for Amount changes triggered by slider.
        /// </summary>
        public event EventHandler<EventArgs> OnSelectedAmountChanged;

        /// <summary>
        /// Event for preloading LoanValues.
        /// </summary>
        public event EventHandler<EventArgs> OnLoanValuesChanging;

        /// <summary>
        /// Event after LoanValue has been loaded.
        /// </summary>
        public event EventHandler<EventArgs> OnLoanValuesChanged;

        /// <summary>
        /// Event after ancillary products loaded.
        /// </summary>
        public event EventHandler<EventArgs> OnAncillaryProductsChanged;

        /// <summary>
        /// Event for funding method package changes.
        /// </summary>
        public event EventHandler<EventArgs> OnFundingMethodFeesChanged;

        /// <summary>
        /// Event for Refinance payment method changes.
        /// </summary>
        public event EventHandler<EventArgs> OnRefinancePaymentMethodChanged;

        /// <summary>
        /// Event for changes to the amount of cash the customer will receive.
        /// </summary>
        public event EventHandler<EventArgs> OnCashToCustomerChanged;

        /// <summary>
        /// Ancillary product offer.
        /// </summary>
        public AncillaryProductsOfferResponse AncillaryProductOffer { get; set; }

        /// <summary>
        /// Selection variable for ancillary product modal flow.
        /// </summary>
        public bool? AncillaryProductOfferSelection { get; set; }

        /// <summary>
        /// Index of the current ancillary product being viewed.
        /// </summary>
        public uint AncillaryProductIndex { get; set; }

        /// <summary>
        /// Gets the AppId.
        /// </summary>
        public Guid? AppId { get => appId; }

        /// <summary>
        /// Gets the SelectedLoanModel.
        /// </summary>
        public AvailableLoanModel SelectedLoanModel { get => selectedLoanModel; }

        /// <summary>
        /// Gets the SelectedLoanModelId.
        /// </summary>
        public int? SelectedLoanModelId { get => selectedLoanModelId; }

        /// <summary>
        /// Gets the AvailableLoanModels.
        /// </summary>
        public List<AvailableLoanModel> AvailableLoanModels { get => availableLoanModels; }

        /// <summary>
        /// Gets a bool value representing card support.
        /// </summary>
        public bool IsAddCardDisabled { get => isAddCardDisabled; }

        /// <summary>
        /// Gets the FundingMethodsList.
        /// </summary>
        public List<FundingMethod> FundingMethodsList { get => fundingMethodsList; }

        /// <summary>
        /// Gets the SelectedFundingMethod.
        /// </summary>
        public FundingMethod SelectedFundingMethod { get => selectedFundingMethod; }

        /// <summary>
        /// Gets the FundingMethod.
        /// </summary>
        public FundingMethodEnum? FundingMethod { get => fundingMethod; }

        /// <summary>
        /// Gets the LoanValues.
        /// </summary>
        public LoanValues LoanValues { get => loanValues; }

        /// <summary>
        /// Gets the LoanAmount.
        /// </summary>
        public decimal? LoanAmount { get => loanAmount; }

        /// <summary>
        /// Gets the MinAmount.
        /// </summary>
        public decimal? MinAmount { get => minAmount; }

        /// <summary>
        /// Gets the MaxAmount.
        /// </summary>
        public decimal? MaxAmount { get => maxAmount; }

        /// <summary>
        /// Gets the Amounts.
        /// </summary>
        public List<decimal> Amounts { get => amounts; }

        /// <summary>
        /// Gets the Ranges.
        /// </summary>
        public List<MinMaxRange> Ranges { get => ranges; }

        /// <summary>
        /// Gets the DrawAmount.
        /// </summary>
        public decimal? DrawAmount { get => drawAmount; }

        /// <summary>
        /// Gets the DrawMinimum.
        /// </summary>
        public decimal? DrawMinimum { get => drawMinimum; }

        /// <summary>
        /// Gets the IsNoDraw.
        /// </summary>
        public bool IsNoDraw { get => isNoDraw; }

        /// <summary>
        /// Gets the IsAutoPay.
        /// </summary>
        public bool IsAutoPay { get => isAutoPay; }

        /// <summary>
        /// Gets the Offers.
        /// </summary>
        public DecisionOffer[] Offers { get => offers; }

        /// <summary>
        /// Gets the SelectedPaymentMethod.
        /// </summary>
        public PaymentTypeModel SelectedPaymentMethod { get => selectedPaymentMethod; }

        /// <summary>
        /// Gets the SelectedRefinancePaymentMethod.
        /// </summary>
        public PaymentTypeModel SelectedRefinancePaymentMethod { get => selectedRefinancePaymentMethod; }

        /// <summary>
        /// Flag for preventing addition of autoPay.
        /// </summary>
        public bool PreventAutoPay { get => preventAutoPay; }

        /// <summary>
        /// Gets the fees.
        /// </summary>
        public List<FundingMethodFeeModel> Fees { get => fees; }

        /// <summary>
        /// Gets the SelectedFundingMethodFee.
        /// </summary>
        public FundingMethodFeeModel SelectedFundingMethodFee { get => selectedFundingMethodFee; }

        /// <summary>
        /// Gets the RefinanceLoanId.
        /// </summary>
        public uint? RefinanceLoanId { get => refinanceLoanId; }

        /// <summary>
        /// Gets the RefinanceLoanDetails.
        /// </summary>
        public LoanCard RefinanceLoanDetails { get => refinanceLoanDetails; }

        /// <summary>
        /// Gets the RefinancePayment to be used to be required by existing loan to refinance.
        /// </summary>
        public decimal RefinancePayment { get => refinancePayment; }

        /// <summary>
        /// Gets the OldLoanPayoff amount.
        /// </summary>
        public decimal OldLoanPayoff { get => oldLoanPayoff; }

        /// <summary>
        /// Gets the cash to customer.
        /// </summary>
        public decimal CashToCustomer { get => cashToCustomer; }

        /// <summary>
        /// Gets a value indicating whether details has loaded.
        /// </summary>
        public bool HasLoadedDetails { get => hasLoadedDetails; }

        /// <summary>
        /// Gets a value indicating details are updating.
        /// </summary>
        public bool IsDetailsUpdating { get => isDetailsUpdating; }

        /// <summary>
        /// Gets if the loan amount is valid.
        /// </summary>
        public bool IsValidAmount { get => isValidAmount; }

        /// <summary>
        /// Gets a value indicating whether to display AutoPay required validation message.
        /// </summary>
        public bool DisplayAutopayRequired { get => displayAutopayRequired; }

        /// <summary>
        /// Populates the loan model data.
        /// </summary>
        /// <param name="appId">Gets the appId.</param>
        /// <returns>False when the applicant was handed off to the customer portal.</returns>
        public async Task<bool> GetInitialData(Guid appId)
        {
            this.appId = appId;
            displayAutopayRequired = false;

            // If the applicant has no present offers, they are handed off to the customer portal.
            // The SAS/OTP log check picks the path: the identity step when it returns true,
            // document upload otherwise. The method returns after NavigateTo.
            if (!await offersProvider.GetPresentOffersByApplicationId(appId))
            {
                string servicePath = string.Empty;
                var sasResult = await offersProvider.CheckSASLogForOTPResponse(appId.ToString());

                var portalUrl = new Uri(await profileService.GetCustomerPortalProductUrl());

                if (sasResult)
                {
                    // The eSignUrl and loanId placeholders are null, so their values in this query
                    // string are empty.
                    servicePath = $"/lexisnexis?eSignUrl={null}&appId={AppId.ToString()}&loanId={null}";
                }
                else
                {
                    servicePath = $"/document-requests/upload";
                }

                // The handoff is built for the portal URL's authority (host and port) only. The
                // path goes in separately as servicePath.
                var preparedHandoffRequest = await handoffProvider.CreateHandOff(portalUrl.Authority, servicePath); 
                
                navigationManager.NavigateTo(preparedHandoffRequest.HandoffUrl, false);
                return false;
            }

            // Refinance lookup needs an authenticated session. Otherwise refinanceLoanId stays
            // null and every refinance calculation is skipped.
            if (sessionContext.IsAuthenticated)
            {
                refinanceLoanId = await loanApplicationService.CheckForRefinanceLoan(appId, CancellationToken.None);
                if (refinanceLoanId != null)
                {
                    refinanceLoanDetails = await offersProvider.GetLoanDetails(refinanceLoanId.Value, CancellationToken.None);
                    var requiredPayment = await offersProvider.GetRequiredPayment(refinanceLoanDetails.LoanHeaderId, 0);
                    refinancePayment = requiredPayment.PaymentAmountRequiredToRefinance;
                    // The old loan payoff is what is still owed after the payment required to
                    // refinance. For example, a payoff of 1,200 with a required payment of 200
                    // leaves 1,000.
                    oldLoanPayoff = refinanceLoanDetails.PayoffAmount - refinancePayment;
                }
            }

            // Order matters. Offers set the selected model, the model decides the funding methods,
            // the funding method decides the amounts, and the amount is needed for the estimate
            // and the fees.
            await GetOfferedLoanModels();

            if (selectedLoanModelId != null)
            {
                await GetFundingMethods((int)selectedLoanModelId.Value, this.appId);
            }

            if (selectedFundingMethod != null)
            {
                await GetLoanAmounts();
                if (loanAmount.HasValue)
                {
                    if (refinanceLoanId.HasValue)
                    {
                        // Cash to the customer is the new loan amount minus the remaining old
                        // payoff. For example, 1,500 − 1,000 = 500. A negative result is kept
                        // as-is.
                        cashToCustomer = loanAmount.Value - oldLoanPayoff;
                    }

                    await GetLoanValues();
                    await GetFundingMethodFees(appId);
                }
            }

            return true;
        }

        /// <summary>
        /// This method is used to get the offered loan models.
        /// </summary>
        /// <returns>A Task.</returns>
        public async Task GetOfferedLoanModels()
        {
            availableLoanModels = new List<AvailableLoanModel>();

            var applicationOffers = await offersProvider.GetApplicationDecision(this.appId.ToString(), CancellationToken.None);
            // A null or unapproved decision redirects to the decline page. A null decision also
            // leaves offers null, so the method returns right after.
            if (applicationOffers == null || !applicationOffers.IsApproved)
            {
                navigationManager.NavigateTo($"/loan-application/{appId}/decline");
            }

            offers = applicationOffers?.Offers;
            if (offers == null)
            {
                return;
            }

            // Each offer's model id is collected so all amount sets can be fetched in one request.
            var loanModelIds = new int[offers.Count()];

            // Loop models and get amounts
            for (int i = 0; i < offers.Length; i++)
            {
                loanModelIds[i] = (int)offers[i].LoanModelId;
            }

            List<LoanAmounts> loanAmounts = await offersProvider.GetLoanAmounts(this.appId.ToString(), loanModelIds, CancellationToken.None);

            // Flag for AutoPay prevention.
            var onlyAllowZeroMaturityInstallment = false;

            if (refinanceLoanId.HasValue)
            {
                var response = new RuleModel();
                response = await offersProvider.GetRefiRestrictedToLoanModelRule();
                // The rule value arrives as a string-like value and is converted with
                // Convert.ToBoolean. A value that is not a boolean string throws here.
                onlyAllowZeroMaturityInstallment = Convert.ToBoolean(response.Value);
            }

            foreach (var loanModelId in loanModelIds)
            {
                // An offer whose model has no amount set from the provider is left out of the
                // list.
                var loanAmountSet = loanAmounts.FirstOrDefault(x => x.LoanModelId == loanModelId);
                if (loanAmountSet == null)
                {
                    continue;
                }

                var availableLoanModel = new AvailableLoanModel();
                availableLoanModel.LoanModelId = loanModelId;
                availableLoanModel.LoanAmounts = loanAmountSet;

                var offer = offers.Where(x => x.LoanModelId == loanModelId).FirstOrDefault();
                if (offer == null)
                {
                    navigationManager.NavigateTo("/errors/no_products_available");
                    continue;
                }

                availableLoanModel.LoanModelName = offer?.DisplayName;

                // The class is taken from LoanClassType, or else from the decision product code
                // ("pdl" or "ilp", compared case-insensitively). A display name, when present,
                // overrides the default label.
                if (offer?.LoanClassType == LoanClassType.PaydayLoan || (offer?.DecisionProductCode != null && offer.DecisionProductCode.ToLower() == "pdl"))
                {
                    availableLoanModel.LoanClassType = LoanClassType.PaydayLoan;
                    if (string.IsNullOrWhiteSpace(availableLoanModel.LoanModelName))
                    {
                        availableLoanModel.LoanModelName = "Payday Loan";
                    }

                    availableLoanModel.IsSinglePayment = true;
                }
                else if (offer?.LoanClassType == LoanClassType.InstallmentLoan || (offer?.DecisionProductCode != null && offer?.DecisionProductCode.ToLower() == "ilp"))
                {
                    availableLoanModel.LoanClassType = LoanClassType.InstallmentLoan;
                    if (string.IsNullOrWhiteSpace(availableLoanModel.LoanModelName))
                    {
                        availableLoanModel.LoanModelName = "Installment Loan";
                    }

                    availableLoanModel.IsSinglePayment = false;
                }
                else if (offer.LoanClassType == LoanClassType.TitleLoan)
                {
                    availableLoanModel.LoanClassType = LoanClassType.TitleLoan;
                    if (string.IsNullOrWhiteSpace(availableLoanModel.LoanModelName))
                    {
                        availableLoanModel.LoanModelName = "Title Loan";
                    }

                    availableLoanModel.IsSinglePayment = false;
                }
                else if (offer.LoanClassType == LoanClassType.LineOfCredit)
                {
                    // Line-of-credit offers are never shown during a refinance.
                    if (refinanceLoanId.HasValue)
                    {
                        continue;
                    }

                    availableLoanModel.LoanClassType = LoanClassType.LineOfCredit;
                    if (string.IsNullOrWhiteSpace(availableLoanModel.LoanModelName))
                    {
                        availableLoanModel.LoanModelName = "Line of Credit";
                    }

                    availableLoanModel.IsSinglePayment = false;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(availableLoanModel.LoanModelName))
                    {
                        availableLoanModel.LoanModelName = offer.DecisionProductCode;
                    }

                    availableLoanModel.IsSinglePayment = false;
                }

                // Under the refinance restriction rule, a model is dropped when its resolved class
                // differs from the offer's declared class. That happens when the class was
                // inferred from the product code.
                if (refinanceLoanId != 0 && onlyAllowZeroMaturityInstallment && offer.LoanClassType != availableLoanModel.LoanClassType)
                {
                    continue;
                }

                availableLoanModel.MinAmount = 0;
                availableLoanModel.MaxAmount = 0;

                // Max amount gets calculated from the decision engine
                if (loanAmountSet.Amounts != null && loanAmountSet.Amounts.Count() > 0)
                {
                    // When the offer has no positive amount, MinAmount and MaxAmount stay 0, and
                    // the model is later dropped by the MaxAmount > 0 check.
                    if (offer?.Amount is not null && offer.Amount > 0)
                    {
                        // The decision engine's offer amount caps the discrete amounts. If no
                        // amount is left at or below the cap, the whole page redirects and the
                        // method stops without selecting a model.
                        loanAmountSet.Amounts = loanAmountSet.Amounts.Where(amount => amount <= offer.Amount).ToList();

                        availableLoanModel.LoanAmounts = loanAmountSet;

                        if (loanAmountSet.Amounts.Count == 0)
                        {
                            this.navigationManager.NavigateTo("/errors/no_products_available", forceLoad: true);
                            return;
                        }

                        availableLoanModel.MinAmount = loanAmountSet.Amounts.Min();
                        availableLoanModel.MaxAmount = loanAmountSet.Amounts.Max();
                    }
                }
                else if (loanAmountSet.MinMaxRanges != null && loanAmountSet.MinMaxRanges.Count() > 0)
                {
                    List<MinMaxRange> amounts = new List<MinMaxRange>();

                    // Max amount gets calculated from the decision engine.
                    if (offer?.Amount is not null && offer.Amount > 0)
                    {
                        foreach (var ranges in loanAmountSet.MinMaxRanges)
                        {
                            // Ranges that start above the offer amount are dropped. The others
                            // have their maximum capped at it. For example, with an offer of 700,
                            // [500–1000] becomes [500–700] and [800–1200] is removed.
                            if (ranges.Minimum > offer.Amount)
                            {
                                continue;
                            }

                            var rangeSet = new MinMaxRange();
                            rangeSet.Minimum = ranges.Minimum;
                            rangeSet.Maximum = decimal.Min(offer.Amount, ranges.Maximum);
                            amounts.Add(rangeSet);
                        }
                    }

                    // Default
                    loanAmountSet.MinMaxRanges = amounts;
                    // This assigns the unsorted list, which has already been assigned on the line
                    // above. Sorting then replaces loanAmountSet's list with a new one, so the
                    // model and loanAmountSet can end up holding different lists.
                    availableLoanModel.LoanAmounts.MinMaxRanges = loanAmountSet.MinMaxRanges;
                    loanAmountSet.MinMaxRanges = loanAmountSet.MinMaxRanges.OrderBy(x => x.Minimum).ThenBy(x => x.Maximum).ToList();
                    // If every range was filtered out, MinAmount and MaxAmount stay 0 and the
                    // model is later dropped by the MaxAmount > 0 check.
                    if (loanAmountSet.MinMaxRanges.Count() > 0)
                    {
                        availableLoanModel.MinAmount = loanAmountSet.MinMaxRanges.FirstOrDefault().Minimum;
                        availableLoanModel.MaxAmount = loanAmountSet.MinMaxRanges.Last().Maximum;
                    }
                }

                // If any offer is flagged single-offer, every model with a positive offer amount
                // is pinned to exactly that amount, with min = max and a single-entry list.
                var singleOffer = offers.Where(x => x.IsSingleOffer == true);
                if (singleOffer != null && singleOffer.Count() > 0)
                {
                    if (offer?.Amount is not null && offer.Amount > 0)
                    {
                        availableLoanModel.MinAmount = offer.Amount;
                        availableLoanModel.MaxAmount = offer.Amount;
                        availableLoanModel.LoanAmounts.Amounts = new List<decimal>() { availableLoanModel.MaxAmount };
                        availableLoanModel.IsSingleOffer = true;
                    }
                }

                // Only models with a positive maximum, and a minimum no higher than it, are
                // offered.
                if (availableLoanModel.MaxAmount > 0)
                {
                    if (availableLoanModel.MinAmount <= availableLoanModel.MaxAmount)
                    {
                        this.availableLoanModels.Add(availableLoanModel);
                    }
                }
            }

            // refinanceLoanId != 0 is also true when it is null, so any empty result goes to the
            // decline page. The check below then issues a second navigation to the error page.
            if (refinanceLoanId != 0 && availableLoanModels.Count() == 0)
            {
                // No models are available to be displayed.
                navigationManager.NavigateTo($"/loan-application/{appId}/decline");
            }

            if (availableLoanModels == null || availableLoanModels.Count() == 0)
            {
                this.navigationManager.NavigateTo("/errors/no_products_available");
            }
            else
            {
                // The first remaining model becomes the default selection.
                selectedLoanModel = availableLoanModels.FirstOrDefault();
                selectedLoanModelId = selectedLoanModel?.LoanModelId;
            }
        }

        /// <summary>
        /// Populates the FundingMethods.
        /// </summary>
        /// <param name="selectedLoanModelId">Gets the selectedLoanModelId.</param>
        /// <param name="applicationId">Gets the applicationId.</param>
        /// <returns>A Task.</returns>
        public async Task GetFundingMethods(int selectedLoanModelId, Guid? applicationId = null)
        {
            var fundingMethodsResponse = await offersProvider.GetAvailableFundingMethods(selectedLoanModelId, CancellationToken.None, applicationId);
            isAddCardDisabled = !fundingMethodsResponse.CardSupported;
            fundingMethodsList = fundingMethodsResponse.FundingMethods;
            // Cash funding is preferred when available. Otherwise the first method is used, or
            // null if the list is null or empty.
            if (fundingMethodsList != null && fundingMethodsList.Count > 0 && fundingMethodsList.Any(x => x.FundingType == FundingType.Cash))
            {
                selectedFundingMethod = fundingMethodsList.Where(x => x.FundingType == FundingType.Cash).FirstOrDefault();
            }
            else
            {
                selectedFundingMethod = fundingMethodsList?.FirstOrDefault();
            }

            // This maps the chosen funding type onto the funding-method enum used in estimate
            // requests.
            await UpdateFundingMethod((int)selectedLoanModelId);
        }

        /// <summary>
        /// Used to get selected ancillary product fee ids.
        /// </summary>
        /// <returns>An array of selected ancillary product fee ids.</returns>
        public uint[] GetSelectedAncillaryFeeIds()
        {
            var ids = new List<uint>();
            // AncillaryProductOffer.Products must not be null here, since only its length is
            // checked.
            if (AncillaryProductOffer != null && AncillaryProductOffer.Products.Length > 0)
            {
                foreach (var product in AncillaryProductOffer.Products)
                {
                    // Only the first selected fee of each product is taken. A product with no
                    // selected fee adds nothing.
                    var fee = product.Fees.Where(f => f.IsSelected != null && (bool)f.IsSelected).FirstOrDefault();
                    if (fee != null)
                    {
                        ids.Add(fee.Id);
                    }
                }
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Gets the ancillary product offer.
        /// </summary>
        /// <returns>A Task.</returns>
        public async Task GetAncillaryProductOffer()
        {
            // The ancillary offer is priced from the current estimate, so it needs loan values to
            // be loaded first.
            if (loanValues != null)
            {
                string culture = await appJavascript.GetCulture();
                var request = new AncillaryProductsOfferRequest()
                {
                    LoanModelId = selectedLoanModelId.HasValue ? (uint)selectedLoanModelId : (uint)loanValues.LoanModelId,
                    LoanAmount = loanValues.Amount,
                    LanguageType = culture.Equals("en-US") ? LanguageType.English : LanguageType.Spanish
                };

                AncillaryProductOffer = await ancillaryProductsProvider.GetOfferDetails(request);

                OnAncillaryProductsChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Updates the LoanModelId and populates the FundingMethods and LoanValues.
        /// </summary>
        /// <param name="loanModel">The loanModelId.</param>
        /// <returns>selectedLoanModelId.</returns>
        public async Task<int?> UpdateLoanModel(AvailableLoanModel loanModel)
        {
            selectedLoanModel = loanModel;
            selectedLoanModelId = selectedLoanModel.LoanModelId;
            // Switching models reloads everything that depends on the model: funding methods,
            // amounts, the estimate, fees and ancillary products.
            await GetFundingMethods((int)selectedLoanModelId.Value, this.appId);

            if (selectedFundingMethod != null)
            {
                await GetLoanAmounts();
                if (loanAmount.HasValue)
                {
                    await GetLoanValues();
                    await GetFundingMethodFees(appId);
                    await GetAncillaryProductOffer();
                }
            }

            OnLoanModelChanged?.Invoke(this, new EventArgs());

            return selectedLoanModelId;
        }

        /// <summary>
        /// Gets the funding method.
        /// </summary>
        /// <param name="selectedFundingMethod">The fundingMethod.</param>
        /// <param name="applicationId">Gets the application id.</param>
        /// <returns>A Task.</returns>
        public async Task<FundingMethod> UpdateFundingMethod(FundingMethod selectedFundingMethod, Guid? applicationId = null)
        {
            this.selectedFundingMethod = selectedFundingMethod;

            // This uses SelectedLoanModelId, which has to be set first. Casting a null value
            // throws InvalidOperationException.
            await UpdateFundingMethod((int)SelectedLoanModelId);
            await GetLoanAmounts();
            await GetLoanValues();
            // The fees are fetched after the estimate, using the amount just reset to the model's
            // maximum.
            await GetFundingMethodFees(applicationId);

            OnFundingMethodChanged?.Invoke(this, new EventArgs());

            return this.selectedFundingMethod;
        }

        /// <summary>
        /// Gets the amounts.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <returns>A Task.</returns>
        public async Task<decimal?> UpdateLoanAmount(decimal amount)
        {
            this.loanAmount = amount;
            // Changing the amount marks the details as stale without refetching. UpdateLoanDetails
            // loads them again.
            hasLoadedDetails = false;

            OnSelectedAmountChanged?.Invoke(this, new EventArgs());

            // Refinance loan and loan amount is updated, re-calculate cash to customer.
            if (refinanceLoanId.HasValue)
            {
                cashToCustomer = amount - oldLoanPayoff;
                OnCashToCustomerChanged?.Invoke(this, new EventArgs());
            }

            return this.loanAmount;
        }

        /// <summary>
        /// Gets all the loan details.
        /// </summary>
        /// <returns>A Task.</returns>
        public async Task<LoanValues> UpdateLoanDetails()
        {
            // A changed amount (details not loaded since) prices the ancillary offer again from the
            // new estimate; otherwise the offer and its accepted products are kept.
            var amountChanged = !hasLoadedDetails;
            await GetLoanValues();
            if (amountChanged)
            {
                await GetAncillaryProductOffer();
            }

            // Refinance loan and loan amount is updated, re-calculate cash to customer.
            if (refinanceLoanId.HasValue)
            {
                // This cast throws if loanAmount is null, which is the case when the selected
                // model had no amounts or ranges.
                cashToCustomer = (decimal)loanAmount - oldLoanPayoff;
                OnCashToCustomerChanged?.Invoke(this, new EventArgs());
            }

            // GetLoanValues already raises this event in its finally block, so listeners receive
            // it twice per call.
            OnLoanValuesChanged?.Invoke(this, new EventArgs());

            return loanValues;
        }

        /// <summary>
        /// Sets the draw amount.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <returns>The draw amount.</returns>
        public decimal? SetDrawAmount(decimal amount)
        {
            drawAmount = amount;
            return drawAmount;
        }

        /// <summary>
        /// Sets the is no draw.
        /// </summary>
        /// <param name="isNoDraw">Gets a value indicating whether no draw.</param>
        /// <returns>The no draw value.</returns>
        public bool SetIsNoDraw(bool isNoDraw)
        {
            this.isNoDraw = isNoDraw;
            return this.isNoDraw;
        }

        /// <summary>
        /// Sets the is auto pay.
        /// </summary>
        /// <param name="isAutoPay">Gets a value indicating whether auto pay.</param>
        /// <returns>A Task.</returns>
        public async Task<bool> SetIsAutoPay(bool isAutoPay)
        {
            this.isAutoPay = isAutoPay;
            if (isAutoPay)
            {
                // Turning autopay on loads the payment methods and defaults to the first one. The
                // card-support flag is overwritten by the answer for payment methods.
                var availablePayments = await offersProvider.GetAvailablePaymentMethods((int)selectedLoanModelId, appId, 0);
                isAddCardDisabled = !availablePayments.IsCardPaymentSupported;
                var availablePaymentMethods = availablePayments.AvailablePaymentMethodList;
                if (availablePaymentMethods != null && availablePaymentMethods.Count() > 0)
                {
                    selectedPaymentMethod = availablePaymentMethods.First();
                }
            }
            else
            {
                selectedPaymentMethod = null;
            }

            return this.isAutoPay;
        }

        /// <summary>
        /// Sets the payment method.
        /// </summary>
        /// <param name="selectedPaymentMethod">The selectedPaymentMethod.</param>
        /// <returns>A Task.</returns>
        public async Task<PaymentTypeModel> UpdatePaymentMethod(PaymentTypeModel selectedPaymentMethod)
        {
            this.selectedPaymentMethod = selectedPaymentMethod;
            return this.selectedPaymentMethod;
        }

        /// <summary>
        /// Set the Refinance payment method.
        /// </summary>
        /// <param name="selectedPaymentMethod">The selected payment method.</param>
        /// <returns>The selected PaymentTypeModel.</returns>
        public async Task<PaymentTypeModel> UpdateRefinancePaymentMethod(PaymentTypeModel selectedPaymentMethod)
        {
            selectedRefinancePaymentMethod = selectedPaymentMethod;
            OnRefinancePaymentMethodChanged?.Invoke(this, new EventArgs());
            return selectedRefinancePaymentMethod;
        }

        /// <summary>
        /// Gets the fees based on the loanModelId and fundingMethod.
        /// </summary>
        /// <param name="applicationId">Gets the loan application id.</param>
        /// <returns>A Task.</returns>
        public async Task<List<FundingMethodFeeModel>> GetFundingMethodFees(Guid? applicationId = null)
        {
            // With no funding method selected, a default FundingMethod supplies the default
            // funding type.
            var fundingMethodSkuPackages = await offersProvider.GetFundingMethodFees(selectedLoanModelId, (selectedFundingMethod ?? new FundingMethod()).FundingType, loanAmount, applicationId: applicationId);
            fees = fundingMethodSkuPackages;

            return fees;
        }

        /// <summary>
        /// Gets the fee based on the loanModelId and fundingMethod.
        /// </summary>
        /// <param name="fundingMethodFeeModel">The FundingMethodFeeModel.</param>
        /// <returns>A Task.</returns>
        public async Task<FundingMethodFeeModel> UpdateFundingMethodFee(FundingMethodFeeModel fundingMethodFeeModel)
        {
            selectedFundingMethodFee = fundingMethodFeeModel;
            return selectedFundingMethodFee;
        }

        /// <summary>
        /// Sets the RefinancePaymentMethod.
        /// </summary>
        /// <param name="paymentMethod">The PaymentTypeModel.</param>
        public void SetRefinancePaymentMethod(PaymentTypeModel paymentMethod)
        {
            selectedRefinancePaymentMethod = paymentMethod;
        }

        /// <summary>
        /// Sets the RefinancePaymentAmount to be used to be required by existing loan.
        /// </summary>
        /// <param name="amount">The amount.</param>
        public void SetRefinancePaymentAmount(decimal amount)
        {
            refinancePayment = amount;

            if (refinanceLoanDetails != null)
            {
                // The old payoff is recalculated only when refinance details are loaded. Cash to
                // the customer is not updated until the amount or the details next change.
                oldLoanPayoff = refinanceLoanDetails.PayoffAmount - amount;
            }
        }

        /// <summary>
        /// Sets a value indicating whether the current loan amount is valid.
        /// </summary>
        /// <param name="isValidAmount">A value indicating whether the current loan amount is valid.</param>
        public void SetIsValidAmount(bool isValidAmount)
        {
            this.isValidAmount = isValidAmount;
        }

        /// <summary>
        /// Sets a value indicating whether to display Autopay required message.
        /// </summary>
        /// <param name="displayAutopayRequired">A value indicating whether to display Autopay required message.</param>
        public void SetDisplayAutopayRequired(bool displayAutopayRequired) => this.displayAutopayRequired = displayAutopayRequired;

        private async Task UpdateFundingMethod(int selectedLoanModelId)
        {
            if (selectedFundingMethod != null)
            {
                switch (selectedFundingMethod.FundingType)
                {
                    case FundingType.Ach:
                        var achType = await offersProvider.GetAchTypeByLoanModelId(appId, selectedLoanModelId);
                        if (achType != null)
                        {
                            // An ACH type with funding method id 13 maps to InstantOr2Day, and any
                            // other id maps to ACH. With no ACH type, the previous value is kept.
                            if (achType.FundingMethodId == 13)
                            {
                                fundingMethod = FundingMethodEnum.InstantOr2Day;
                            }
                            else
                            {
                                fundingMethod = FundingMethodEnum.ACH;
                            }
                        }

                        break;
                    case FundingType.BankWire:
                        fundingMethod = FundingMethodEnum.Wire;
                        break;
                    case FundingType.FaxOrMail:
                        fundingMethod = FundingMethodEnum.Check;
                        break;
                    case FundingType.DepositedCard:
                        fundingMethod = FundingMethodEnum.Card;
                        break;
                    case FundingType.Cash:
                        fundingMethod = FundingMethodEnum.InStore;
                        break;
                    // Funding types that are not listed leave fundingMethod unchanged from the
                    // earlier selection.
                    default:
                        break;
                }
            }
        }

        private async Task GetLoanAmounts()
        {
            // Both lists are set to null, not emptied, so the Amounts and Ranges getters return
            // null until the selected model supplies values.
            amounts = null;
            ranges = null;

            // Min and Max Amounts need to be recalculated.
            minAmount = null;
            maxAmount = null;
            loanAmount = null;

            if (selectedLoanModel.LoanAmounts.MinMaxRanges != null && selectedLoanModel.LoanAmounts.MinMaxRanges.Count() > 0)
            {
                // Distinct keeps only one copy of each range object. Two separate objects with the
                // same bounds are both kept unless MinMaxRange defines its own equality.
                ranges = selectedLoanModel.LoanAmounts.MinMaxRanges.OrderBy(x => x.Minimum).ThenBy(x => x.Maximum).Distinct().ToList();
            }

            if (selectedLoanModel.LoanAmounts.Amounts != null && selectedLoanModel.LoanAmounts.Amounts.Count() > 0)
            {
                // Sorting first makes the first element the minimum and the last the maximum. For
                // example, {500, 100, 300, 100} becomes {100, 300, 500}, so min is 100 and max is
                // 500.
                amounts = (selectedLoanModel.LoanAmounts.Amounts.Order()).Distinct().ToList();
                minAmount = amounts[0];
                maxAmount = amounts[amounts.Count - 1];
                // The amount starts at the largest offered value. The slider then moves down from
                // there through UpdateLoanAmount.
                loanAmount = maxAmount;
            }
            else if (ranges != null && ranges.Count() > 0)
            {
                // The scan starts from the last range, then widens to the lowest Minimum and
                // highest Maximum across all ranges. For example, [100–300] and [250–800] give a
                // min of 100 and a max of 800.
                this.minAmount = this.ranges[this.ranges.Count() - 1].Minimum;
                this.maxAmount = this.ranges[this.ranges.Count() - 1].Maximum;

                foreach (var range in this.ranges)
                {
                    if (range.Maximum > this.maxAmount)
                    {
                        this.maxAmount = range.Maximum;
                    }

                    if (range.Minimum < this.minAmount)
                    {
                        this.minAmount = range.Minimum;
                    }
                }

                loanAmount = maxAmount;
            }
        }

        private async Task GetLoanValues()
        {
            // The flags are set, and OnLoanValuesChanging raised, before the await. This lets
            // listeners show a loading state while the estimate request is in flight.
            isDetailsUpdating = true;
            hasLoadedDetails = false;

            OnLoanValuesChanging?.Invoke(this, new EventArgs());

            // The finally block always clears isDetailsUpdating and raises OnLoanValuesChanged,
            // even when the request throws. In that case hasLoadedDetails stays false.
            try
            {
                var request = new LoanEstimateRequest()
                {
                    ApplicationPublicKey = this.appId,
                    LoanModelId = (uint)(this.selectedLoanModel == null ? 0 : this.selectedLoanModel?.LoanModelId),
                    LoanAmount = this.loanAmount.HasValue ? (decimal)this.loanAmount : 0,
                    FundingMethod = this.fundingMethod.HasValue ? (FundingMethodEnum)this.fundingMethod : 0,
                    FundingMethodId = (uint)(this.selectedFundingMethod == null ? 0 : this.selectedFundingMethod?.FundingId),
                    OptionalFeeIds = GetSelectedAncillaryFeeIds()
                };

                this.loanValues = await offersProvider.GetLoanValues(request);
                // This flag comes from the estimate and is refreshed on every call, so it can
                // change with the amount or the funding method.
                this.preventAutoPay = this.loanValues.PreventAutoPay;

                // Calculate Cost Per Installment
                if (AncillaryProductOffer != null && AncillaryProductOffer.Products.Length > 0)
                {
                    // NumberOfPayments is the divisor below. If it is zero while a selected fee
                    // has a non-zero amount, that division throws a DivideByZeroException.
                    var paymentCount = this.loanValues.NumberOfPayments;

                    // Set all costs to 0 before updates
                    foreach (var product in AncillaryProductOffer.Products)
                    {
                        foreach (var fee in product.Fees)
                        {
                            fee.CostPerInstallment = 0.00M;
                        }
                    }

                    foreach (var product in AncillaryProductOffer.Products)
                    {
                        var fee = product.Fees.Where(f => f.IsSelected != null && (bool)f.IsSelected).FirstOrDefault();
                        if (fee != null)
                        {
                            // A selected fee is matched to the fee schedule by id. A fee that is
                            // missing from the schedule, or that calculates to zero, keeps a cost
                            // of 0.
                            var feeItem = this.loanValues.FeeSchedule.Where(f => f.FeeId == fee.Id).FirstOrDefault();
                            if (feeItem != null && feeItem.CalculatedAmount != 0.0M)
                            {
                                // The fee's calculated amount is spread evenly over the payments.
                                // For example, 60.00 over 4 payments gives 15.00 per installment.
                                fee.CostPerInstallment = feeItem.CalculatedAmount / paymentCount;
                            }
                        }
                    }
                }

                this.hasLoadedDetails = true;
            }
            finally
            {
                isDetailsUpdating = false;
                OnLoanValuesChanged?.Invoke(this, new EventArgs());
            }
        }
    }
}
