/*
 * Renders the refinance section where a borrower chooses how much to pay and which saved card to
 * pay with, built by hand on a RenderTreeBuilder rather than from markup. On initialization,
 * Config reads the refinance loan from OffersService and fetches the required payment and the
 * available payment methods through OffersProvider. The support-contact text is then built and the
 * display flag is set. Until that flag is set, BuildRenderTree draws only the section heading.
 * User actions flow back into OffersService: a new amount through SetRefinancePaymentAmount and
 * UpdateLoanAmount, a chosen card through UpdateRefinancePaymentMethod, and the add-card link
 * navigates away to the card form for the current application.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Shared.Api.Models.CustomerPortal.Loan;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Telerik.Blazor.Components;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers
{
    public class RefinancePayment : ComponentBase
    {
        /// <summary>
        /// Raw SVG markup, emitted unescaped through AddMarkupContent when a listed card's CardType
        /// is Visa; the three constants below serve the MasterCard, Discover and AmericanExpress
        /// branches the same way.
        /// </summary>
        private const string VisaIcon = "<svg style=\"fill: white; width: 2rem;\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 576 512\"><path d=\"M470.1 231.3s7.6 37.2 9.3 45H446c3.3-8.9 16-43.5 16-43.5-.2.3 3.3-9.1 5.3-14.9l2.8 13.4zM576 80v352c0 26.5-21.5 48-48 48H48c-26.5 0-48-21.5-48-48V80c0-26.5 21.5-48 48-48h480c26.5 0 48 21.5 48 48zM152.5 331.2L215.7 176h-42.5l-39.3 106-4.3-21.5-14-71.4c-2.3-9.9-9.4-12.7-18.2-13.1H32.7l-.7 3.1c15.8 4 29.9 9.8 42.2 17.1l35.8 135h42.5zm94.4.2L272.1 176h-40.2l-25.1 155.4h40.1zm139.9-50.8c.2-17.7-10.6-31.2-33.7-42.3-14.1-7.1-22.7-11.9-22.7-19.2.2-6.6 7.3-13.4 23.1-13.4 13.1-.3 22.7 2.8 29.9 5.9l3.6 1.7 5.5-33.6c-7.9-3.1-20.5-6.6-36-6.6-39.7 0-67.6 21.2-67.8 51.4-.3 22.3 20 34.7 35.2 42.2 15.5 7.6 20.8 12.6 20.8 19.3-.2 10.4-12.6 15.2-24.1 15.2-16 0-24.6-2.5-37.7-8.3l-5.3-2.5-5.6 34.9c9.4 4.3 26.8 8.1 44.8 8.3 42.2.1 69.7-20.8 70-53zM528 331.4L495.6 176h-31.1c-9.6 0-16.9 2.8-21 12.9l-59.7 142.5H426s6.9-19.2 8.4-23.3H486c1.2 5.5 4.8 23.3 4.8 23.3H528z\"></path></svg>";
        private const string MasterCardIcon = "<svg style=\"fill: white; width: 2rem;\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 576 512\"><path d=\"M482.9 410.3c0 6.8-4.6 11.7-11.2 11.7-6.8 0-11.2-5.2-11.2-11.7 0-6.5 4.4-11.7 11.2-11.7 6.6 0 11.2 5.2 11.2 11.7zm-310.8-11.7c-7.1 0-11.2 5.2-11.2 11.7 0 6.5 4.1 11.7 11.2 11.7 6.5 0 10.9-4.9 10.9-11.7-.1-6.5-4.4-11.7-10.9-11.7zm117.5-.3c-5.4 0-8.7 3.5-9.5 8.7h19.1c-.9-5.7-4.4-8.7-9.6-8.7zm107.8.3c-6.8 0-10.9 5.2-10.9 11.7 0 6.5 4.1 11.7 10.9 11.7 6.8 0 11.2-4.9 11.2-11.7 0-6.5-4.4-11.7-11.2-11.7zm105.9 26.1c0 .3.3.5.3 1.1 0 .3-.3.5-.3 1.1-.3.3-.3.5-.5.8-.3.3-.5.5-1.1.5-.3.3-.5.3-1.1.3-.3 0-.5 0-1.1-.3-.3 0-.5-.3-.8-.5-.3-.3-.5-.5-.5-.8-.3-.5-.3-.8-.3-1.1 0-.5 0-.8.3-1.1 0-.5.3-.8.5-1.1.3-.3.5-.3.8-.5.5-.3.8-.3 1.1-.3.5 0 .8 0 1.1.3.5.3.8.3 1.1.5s.2.6.5 1.1zm-2.2 1.4c.5 0 .5-.3.8-.3.3-.3.3-.5.3-.8 0-.3 0-.5-.3-.8-.3 0-.5-.3-1.1-.3h-1.6v3.5h.8V426h.3l1.1 1.4h.8l-1.1-1.3zM576 81v352c0 26.5-21.5 48-48 48H48c-26.5 0-48-21.5-48-48V81c0-26.5 21.5-48 48-48h480c26.5 0 48 21.5 48 48zM64 220.6c0 76.5 62.1 138.5 138.5 138.5 27.2 0 53.9-8.2 76.5-23.1-72.9-59.3-72.4-171.2 0-230.5-22.6-15-49.3-23.1-76.5-23.1-76.4-.1-138.5 62-138.5 138.2zm224 108.8c70.5-55 70.2-162.2 0-217.5-70.2 55.3-70.5 162.6 0 217.5zm-142.3 76.3c0-8.7-5.7-14.4-14.7-14.7-4.6 0-9.5 1.4-12.8 6.5-2.4-4.1-6.5-6.5-12.2-6.5-3.8 0-7.6 1.4-10.6 5.4V392h-8.2v36.7h8.2c0-18.9-2.5-30.2 9-30.2 10.2 0 8.2 10.2 8.2 30.2h7.9c0-18.3-2.5-30.2 9-30.2 10.2 0 8.2 10 8.2 30.2h8.2v-23zm44.9-13.7h-7.9v4.4c-2.7-3.3-6.5-5.4-11.7-5.4-10.3 0-18.2 8.2-18.2 19.3 0 11.2 7.9 19.3 18.2 19.3 5.2 0 9-1.9 11.7-5.4v4.6h7.9V392zm40.5 25.6c0-15-22.9-8.2-22.9-15.2 0-5.7 11.9-4.8 18.5-1.1l3.3-6.5c-9.4-6.1-30.2-6-30.2 8.2 0 14.3 22.9 8.3 22.9 15 0 6.3-13.5 5.8-20.7.8l-3.5 6.3c11.2 7.6 32.6 6 32.6-7.5zm35.4 9.3l-2.2-6.8c-3.8 2.1-12.2 4.4-12.2-4.1v-16.6h13.1V392h-13.1v-11.2h-8.2V392h-7.6v7.3h7.6V416c0 17.6 17.3 14.4 22.6 10.9zm13.3-13.4h27.5c0-16.2-7.4-22.6-17.4-22.6-10.6 0-18.2 7.9-18.2 19.3 0 20.5 22.6 23.9 33.8 14.2l-3.8-6c-7.8 6.4-19.6 5.8-21.9-4.9zm59.1-21.5c-4.6-2-11.6-1.8-15.2 4.4V392h-8.2v36.7h8.2V408c0-11.6 9.5-10.1 12.8-8.4l2.4-7.6zm10.6 18.3c0-11.4 11.6-15.1 20.7-8.4l3.8-6.5c-11.6-9.1-32.7-4.1-32.7 15 0 19.8 22.4 23.8 32.7 15l-3.8-6.5c-9.2 6.5-20.7 2.6-20.7-8.6zm66.7-18.3H408v4.4c-8.3-11-29.9-4.8-29.9 13.9 0 19.2 22.4 24.7 29.9 13.9v4.6h8.2V392zm33.7 0c-2.4-1.2-11-2.9-15.2 4.4V392h-7.9v36.7h7.9V408c0-11 9-10.3 12.8-8.4l2.4-7.6zm40.3-14.9h-7.9v19.3c-8.2-10.9-29.9-5.1-29.9 13.9 0 19.4 22.5 24.6 29.9 13.9v4.6h7.9v-51.7zm7.6-75.1v4.6h.8V302h1.9v-.8h-4.6v.8h1.9zm6.6 123.8c0-.5 0-1.1-.3-1.6-.3-.3-.5-.8-.8-1.1-.3-.3-.8-.5-1.1-.8-.5 0-1.1-.3-1.6-.3-.3 0-.8.3-1.4.3-.5.3-.8.5-1.1.8-.5.3-.8.8-.8 1.1-.3.5-.3 1.1-.3 1.6 0 .3 0 .8.3 1.4 0 .3.3.8.8 1.1.3.3.5.5 1.1.8.5.3 1.1.3 1.4.3.5 0 1.1 0 1.6-.3.3-.3.8-.5 1.1-.8.3-.3.5-.8.8-1.1.3-.6.3-1.1.3-1.4zm3.2-124.7h-1.4l-1.6 3.5-1.6-3.5h-1.4v5.4h.8v-4.1l1.6 3.5h1.1l1.4-3.5v4.1h1.1v-5.4zm4.4-80.5c0-76.2-62.1-138.3-138.5-138.3-27.2 0-53.9 8.2-76.5 23.1 72.1 59.3 73.2 171.5 0 230.5 22.6 15 49.5 23.1 76.5 23.1 76.4.1 138.5-61.9 138.5-138.4z\"></path></svg>";
        private const string DiscoverIcon = "<svg style=\"fill: white; width: 2rem;\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 576 512\"><path d=\"M520.4 196.1c0-7.9-5.5-12.1-15.6-12.1h-4.9v24.9h4.7c10.3 0 15.8-4.4 15.8-12.8zM528 32H48C21.5 32 0 53.5 0 80v352c0 26.5 21.5 48 48 48h480c26.5 0 48-21.5 48-48V80c0-26.5-21.5-48-48-48zm-44.1 138.9c22.6 0 52.9-4.1 52.9 24.4 0 12.6-6.6 20.7-18.7 23.2l25.8 34.4h-19.6l-22.2-32.8h-2.2v32.8h-16zm-55.9.1h45.3v14H444v18.2h28.3V217H444v22.2h29.3V253H428zm-68.7 0l21.9 55.2 22.2-55.2h17.5l-35.5 84.2h-8.6l-35-84.2zm-55.9-3c24.7 0 44.6 20 44.6 44.6 0 24.7-20 44.6-44.6 44.6-24.7 0-44.6-20-44.6-44.6 0-24.7 20-44.6 44.6-44.6zm-49.3 6.1v19c-20.1-20.1-46.8-4.7-46.8 19 0 25 27.5 38.5 46.8 19.2v19c-29.7 14.3-63.3-5.7-63.3-38.2 0-31.2 33.1-53 63.3-38zm-97.2 66.3c11.4 0 22.4-15.3-3.3-24.4-15-5.5-20.2-11.4-20.2-22.7 0-23.2 30.6-31.4 49.7-14.3l-8.4 10.8c-10.4-11.6-24.9-6.2-24.9 2.5 0 4.4 2.7 6.9 12.3 10.3 18.2 6.6 23.6 12.5 23.6 25.6 0 29.5-38.8 37.4-56.6 11.3l10.3-9.9c3.7 7.1 9.9 10.8 17.5 10.8zM55.4 253H32v-82h23.4c26.1 0 44.1 17 44.1 41.1 0 18.5-13.2 40.9-44.1 40.9zm67.5 0h-16v-82h16zM544 433c0 8.2-6.8 15-15 15H128c189.6-35.6 382.7-139.2 416-160zM74.1 191.6c-5.2-4.9-11.6-6.6-21.9-6.6H48v54.2h4.2c10.3 0 17-2 21.9-6.4 5.7-5.2 8.9-12.8 8.9-20.7s-3.2-15.5-8.9-20.5z\"></path></svg>";
        private const string AmericanExpressIcon = "<svg style=\"fill: white; width: 2rem;\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 576 512\"><path d=\"M48 480C21.49 480 0 458.5 0 432V80C0 53.49 21.49 32 48 32H528C554.5 32 576 53.49 576 80V82.43H500.5L483.5 130L466.6 82.43H369.4V145.6L341.3 82.43H262.7L181 267.1H246.8V430.9H450.5L482.4 395.8L514.3 430.9H576V432C576 458.5 554.5 480 528 480H48zM482.6 364L440.4 410.3H390.5L458 338.6L390.5 266.1H441.9L483.4 312.8L525.4 266.1H576L508 338.2L576 410.3H524.6L482.6 364zM576 296.9V380.2L536.7 338.3L576 296.9zM307.6 377.1H390.6V410.3H268.6V267.1H390.6V300.2H307.6V322.6H388.5V354.9H307.6V377.2V377.1zM537.3 145.7L500.4 246.3H466L429.2 146V246.3H390.5V103H451.7L483.6 192.3L515.8 103H576V246.3H537.3V145.7zM334.5 217.6H268.6L256.7 246.3H213.7L276.1 103H327.3L390.6 246.3H346.5L334.5 217.6zM301.5 138.5L282 185.4H320.9L301.5 138.5z\"></path></svg>";

        /// <summary>
        /// Gates everything below the heading in BuildRenderTree. It is set only at the end of
        /// OnInitializedAsync, after Config has filled requiredPayment, which the body
        /// dereferences.
        /// </summary>
        private bool display = false;
        private Guid? appId;
        /// <summary>
        /// True when the provider reports that card payment is not supported; it hides the add-card
        /// link and allows the no-methods message.
        /// </summary>
        private bool isAddCardDisabled;
        /// <summary>
        /// Holds the list object returned by the provider, which Config trims in place to card
        /// entries only.
        /// </summary>
        private List<PaymentTypeModel> paymentMethodsList;
        /// <summary>
        /// Compared by reference in BuildRenderTree to decide which card button gets the active
        /// class.
        /// </summary>
        private PaymentTypeModel selectedPaymentMethod;
        private LoanCard refinanceLoanDetails;
        private RefinanceEstimate requiredPayment;
        /// <summary>
        /// Current value of the amount box, starting at the required refinance payment and replaced
        /// on each change.
        /// </summary>
        private decimal paymentAmount;

        [Parameter]
        public int SectionId { get; set; }
        [Inject]
        private IStringLocalizer<OffersStrings> OffersStrings { get; set; }
        [Inject]
        private IStringLocalizer<MiscStrings> MiscStrings { get; set; }
        [Inject]
        private OffersService OffersService { get; set; }
        [Inject]
        private OffersProvider OffersProvider { get; set; }
        [Inject]
        private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Initialized to three empty strings. OnInitializedAsync declares a local of the same
        /// name, so its lookup result is kept there rather than here.
        /// </summary>
        private (string, string, string) supportNumberOrUrl = (string.Empty, string.Empty, string.Empty);
        /// <summary>
        /// Text shown after the no-payment-methods message, chosen in OnInitializedAsync from
        /// whichever support values are present.
        /// </summary>
        private string ContactSupport = string.Empty;

        protected override async Task OnInitializedAsync()
        {
            // Awaited before the support lookup so the loan, payment and card data are in place
            // before display becomes true.
            await Config();

            // OffersService.AppId is read with .Value here, so this lookup relies on an
            // application id already being set on the service.
            var supportNumberOrUrl = await CompanyConfigurationProvider.GetCompanySupportConfiguration(OffersService.AppId.Value, CancellationToken.None);
            // Both values present: the email-style template gets Item1 and Item2. When only one of
            // the two is present, the plain template gets that one value. For example, Item1
            // "555-0100" with a blank Item2 fills Contact_Support with "555-0100".
            if (!string.IsNullOrWhiteSpace(supportNumberOrUrl.Item1) && !string.IsNullOrWhiteSpace(supportNumberOrUrl.Item2))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support_Email"],
                supportNumberOrUrl.Item1, supportNumberOrUrl.Item2);
            }
            else if (!string.IsNullOrWhiteSpace(supportNumberOrUrl.Item1) && string.IsNullOrWhiteSpace(supportNumberOrUrl.Item2))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support"],
                supportNumberOrUrl.Item1);
            }
            else if (string.IsNullOrWhiteSpace(supportNumberOrUrl.Item1) && !string.IsNullOrWhiteSpace(supportNumberOrUrl.Item2))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support"],
                supportNumberOrUrl.Item2);
            }
            else
            {
                // Neither value present, so the template without placeholders is used unformatted.
                ContactSupport = MiscStrings["Contact_Support_NoURL"];
            }

            // Set last, so the first render that runs while awaiting above shows only the heading.
            display = true;
        }

        /// <summary>
        /// Copies the service's application id into the field and routes to the relative card-add
        /// page for that application.
        /// </summary>
        private void AddCard()
        {
            appId = OffersService.AppId;
            NavigationManager.NavigateTo($"loan-application/{appId}/card/add");
        }
        /// <summary>
        /// The service's returned model becomes the selection; StateHasChanged re-renders so the
        /// active class moves.
        /// </summary>
        private async Task SelectMethod(PaymentTypeModel method)
        {
            selectedPaymentMethod = await OffersService.UpdateRefinancePaymentMethod(method);
            this.StateHasChanged();
        }

        /// <summary>
        /// Event handler that reloads the data and re-renders. Config is started here without being
        /// awaited, so StateHasChanged runs before the provider calls complete.
        /// </summary>
        private void ParentChanged(object sender, EventArgs ev)
        {
            Config();
            StateHasChanged();
        }

        /// <summary>
        /// Loads all data the body needs: the loan card from the service, the required refinance
        /// payment for its LoanHeaderId, and the payment methods for the selected loan model and
        /// application. It then keeps only card methods and preselects the first one.
        /// </summary>
        private async Task Config()
        {
            refinanceLoanDetails = OffersService.RefinanceLoanDetails;
            requiredPayment = await OffersProvider.GetRequiredPayment(refinanceLoanDetails.LoanHeaderId, 0);
            // Resets the entered amount to the required minimum each time Config runs, discarding
            // any earlier entry.
            paymentAmount = requiredPayment.PaymentAmountRequiredToRefinance;
            // SelectedLoanModelId and AppId are both read with .Value, so both must be set on the
            // service before this runs.
            var availablePaymentMethods = await OffersProvider.GetAvailablePaymentMethods(OffersService.SelectedLoanModelId.Value, OffersService.AppId.Value, 0);
            // Only can make payment with card
            isAddCardDisabled = !availablePaymentMethods.IsCardPaymentSupported;
            paymentMethodsList = availablePaymentMethods.AvailablePaymentMethodList;
            if (paymentMethodsList != null && paymentMethodsList.Count > 0)
            {
                // Iterates a ToList copy because the loop removes items from paymentMethodsList
                // itself, which would break enumeration of the same list.
                foreach (var method in paymentMethodsList.ToList())
                {
                    if (method.PaymentType != PaymentType.CreditDebitCard)
                    {
                        paymentMethodsList.Remove(method);
                    }
                }
                // Re-checked because the filter may have removed every entry. For example, a list
                // of one bank account and two cards leaves two cards, and the first card becomes
                // the default selection.
                if (paymentMethodsList != null & paymentMethodsList.Count > 0)
                {
                    selectedPaymentMethod = paymentMethodsList[0];
                }
            }
        }

        /// <summary>
        /// Bound to the numeric box's OnChange. It records the refinance payment on the service and
        /// mirrors it locally for the box's Value.
        /// </summary>
        private async Task ChangePaymentAmount(decimal amount)
        {
            OffersService.SetRefinancePaymentAmount(amount);
            paymentAmount = amount;

            // When a loan amount is already set, it is marked valid and sent again through
            // UpdateLoanAmount after the refinance payment changes. With no loan amount, only the
            // payment is stored.
            if (OffersService.LoanAmount.HasValue)
            {
                OffersService.SetIsValidAmount(true);
                await OffersService.UpdateLoanAmount(OffersService.LoanAmount.Value);
            }

            this.StateHasChanged();
        }

        /// <summary>
        /// Detaches ParentChanged from the service's three change events.
        /// </summary>
        private void Dispose()
        {
            OffersService.OnLoanModelChanged -= ParentChanged;
            OffersService.OnFundingMethodChanged -= ParentChanged;
            OffersService.OnLoanValuesChanged -= ParentChanged;
        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// Inside the card loop the same numbers repeat once per card, and each icon branch has its
        /// own number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The heading renders in every state, including before display is set, using SectionId
            // as its index.
            builder.OpenComponent<SectionHeading>(0);
            builder.AddAttribute(1, "Index", SectionId.ToString());
            builder.AddAttribute(2, "Title", OffersStrings["how_pay_required_payment"].Value);
            builder.AddAttribute(3, "IsActive", true);
            builder.CloseComponent();

            // Stops here while initialization is still running, because the body reads
            // requiredPayment, which is null until Config has finished.
            if (!display)
            {
                return;
            }

            builder.OpenElement(4, "form");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container");
            builder.AddAttribute(8, "style", "text-align: center;");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "margin-bottom: 1rem;");
            builder.OpenElement(13, "label");
            builder.AddAttribute(14, "style", "font-size: 1.5rem;");
            builder.AddContent(16, OffersStrings["payment_amount"].Value);
            builder.CloseElement();
            // AddMarkupContent inserts the string as raw HTML, so the br tags here and below are
            // real line breaks, not text.
            builder.AddMarkupContent(17, "<br>\r\n                ");
            builder.OpenElement(18, "label");
            builder.AddAttribute(19, "style", "font-size: 1rem;");
            builder.AddContent(21, OffersStrings["required_payment_amount"].Value);
            builder.AddContent(22, " $");
            // The required amount is written as raw decimal content after a literal dollar sign,
            // with no currency formatting applied.
            builder.AddContent(23, requiredPayment.PaymentAmountRequiredToRefinance);
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n                <br>\r\n                $");
            // The amount box is bounded between the required payment and the loan's payoff amount.
            // With a required payment of 250 and a payoff of 4000, the box accepts 250 to 4000
            // with two decimals and no spinner arrows.
            builder.OpenComponent<TelerikNumericTextBox<decimal>>(25);
            builder.AddAttribute(26, "Class", "input-field");
            builder.AddAttribute(27, "Min", requiredPayment.PaymentAmountRequiredToRefinance);
            builder.AddAttribute(28, "Max", OffersService.RefinanceLoanDetails.PayoffAmount);
            // Telerik passes the new value as object; the cast to decimal matches the component's
            // decimal type argument.
            builder.AddAttribute(29, "OnChange", EventCallback.Factory.Create<object>(this, ev => ChangePaymentAmount((decimal)ev)));
            builder.AddAttribute(30, "Value", paymentAmount);
            builder.AddAttribute(31, "Decimals", 2);
            builder.AddAttribute(32, "Arrows", false);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(33, "\r\n            ");
            builder.OpenElement(34, "div");
            builder.OpenElement(36, "label");
            builder.AddAttribute(37, "style", "font-size: 1.5rem");
            builder.AddContent(39, OffersStrings["select_payment_method"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n                <br>");

            // Three outcomes: list the cards when any remain; otherwise show the no-methods
            // message with support contact text only if adding a card is disabled; if adding is
            // enabled and no cards exist, only the add-card link below appears.
            if (paymentMethodsList != null && paymentMethodsList.Count > 0)
            {
                foreach (var method in paymentMethodsList)
                {
                    // Repeats Config's card-only filter at render time.
                    if (method.PaymentType != PaymentType.CreditDebitCard)
                    {
                        continue;
                    }

                    var cssClass = "payment-method-btn";
                    // Reference comparison, so an entry is highlighted only when
                    // selectedPaymentMethod is that very list object, as it is for Config's
                    // first-card default.
                    if (ReferenceEquals(selectedPaymentMethod, method))
                    {
                        cssClass += " active";
                    }

                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "style", "cursor: pointer;");
                    builder.AddAttribute(43, "class", cssClass);
                    // The lambda captures this iteration's method, so each button selects its own
                    // card.
                    builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMethod(method)));
                    builder.OpenElement(46, "div");
                    builder.AddAttribute(47, "style", "display: grid; grid-template-columns: 1fr 10fr;");

                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "style", "grid-column: 1;");
                    // A null CardType becomes the enum default. Card types outside the four
                    // handled below get an empty icon cell.
                    var cardType = method.CardType.GetValueOrDefault();
                    if (cardType == CardType.Visa)
                    {
                        builder.AddMarkupContent(52, VisaIcon);
                    }
                    else if (cardType == CardType.MasterCard)
                    {
                        builder.AddMarkupContent(53, MasterCardIcon);
                    }
                    else if (cardType == CardType.Discover)
                    {
                        builder.AddMarkupContent(54, DiscoverIcon);
                    }
                    else if (cardType == CardType.AmericanExpress)
                    {
                        builder.AddMarkupContent(55, AmericanExpressIcon);
                    }
                    builder.CloseElement();

                    builder.AddMarkupContent(56, "\r\n                                    ");
                    builder.OpenElement(57, "div");
                    builder.AddAttribute(58, "style", "grid-column: 2;");
                    builder.OpenElement(60, "label");
                    builder.AddAttribute(61, "style", "margin-right: .25rem;");
                    // Shows only the last four characters of the account number;
                    // "4111111111111111" would display as "1111".
                    builder.AddContent(63, method.PaymentAccountNumber.Substring(method.PaymentAccountNumber.Length - 4));
                    builder.CloseElement();
                    builder.AddMarkupContent(64, "\r\n                                        ");
                    builder.OpenElement(65, "label");
                    // Expiration is rendered as two-digit month and year separated by a slash.
                    // Value assumes the date is present.
                    builder.AddContent(67, method.PaymentExpirationDate.Value.ToString("MM/yy"));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else if (isAddCardDisabled)
            {
                // Reached only when no card entries remain and card payment is unsupported, so the
                // borrower is pointed to support instead.
                builder.OpenElement(68, "label");
                builder.AddContent(70, OffersStrings["no_payment_methods_available"].Value);
                builder.AddContent(71, ". ");
                builder.AddContent(72, ContactSupport);
                builder.CloseElement();
            }

            // Independent of the list branch: whenever card payment is supported, the add-card
            // link appears under any listed cards.
            if (!isAddCardDisabled)
            {
                builder.AddMarkupContent(73, "<br>\r\n                    ");
                builder.OpenElement(74, "label");
                builder.AddAttribute(75, "class", "add-card-link");
                builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCard));
                builder.AddContent(78, OffersStrings["add_card"].Value);
                builder.CloseElement();
            }

            // Closes the payment-method div, then the container div, then the form opened at the
            // top of the body.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
