/*
 * Renders the payment-method picker on the loan-offer screen and keeps it in step with the offer
 * state held by OffersService. On initialisation it subscribes to three OffersService events,
 * fetches the available methods through Config, and builds a support-contact sentence from company
 * configuration. After that it sets the flag that lets anything render. Every later loan-model,
 * funding-method or loan-value change re-runs Config and re-renders. Clicking an item sends the
 * choice through OffersService, and the add-card link navigates away. Dispose removes the three
 * subscriptions that OnInitializedAsync added.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers
{
    public class PaymentMethods : ComponentBase, IDisposable
    {
        /// <summary>
        /// Opening and closing markup wrapped around the path data from GetCardIconPath. It
        /// produces a white inline SVG two rem wide with a 576 by 512 view box, and it is inserted
        /// as raw markup.
        /// </summary>
        private const string CardIconStart = "<svg style=\"fill: white; width: 2rem;\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 576 512\"><path d=\"";

        private const string CardIconEnd = "\"></path></svg>";

        [Inject]
        private IStringLocalizer<OffersStrings> OffersStrings { get; set; }

        [Inject]
        private IStringLocalizer<MiscStrings> MiscStrings { get; set; }
        
        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        OffersService OffersService { get; set; }

        [Inject]
        OffersProvider OffersProvider { get; set; }

        [Inject]
        CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }

        /// <summary>
        /// Support contact values as a tuple of email, phone and web address; OnInitializedAsync
        /// reads its results into a local tuple with the same name instead.
        /// </summary>
        private (string Email, string PhoneNumber, string WebUrl) supportNumberOrUrl = (string.Empty, string.Empty, string.Empty);

        /// <summary>
        /// Localised support sentence that BuildRenderTree shows after the "no payment methods"
        /// message.
        /// </summary>
        private string ContactSupport = string.Empty;

        /// <summary>
        /// Stays false until OnInitializedAsync has finished both awaits, so BuildRenderTree
        /// outputs nothing before the list and support text exist.
        /// </summary>
        bool display = false;

        Guid? appId = null;

        /// <summary>
        /// True when the last Config response said card payments are unsupported; it hides the
        /// add-card link and enables the "no methods" message.
        /// </summary>
        bool isAddCardDisabled;

        /// <summary>
        /// Null until the first Config completes, and replaced wholesale on every Config call.
        /// </summary>
        List<PaymentTypeModel> paymentMethodsList = null;

        /// <summary>
        /// Compared by reference in BuildRenderTree, so an item is highlighted only when this field
        /// holds that very instance from the list.
        /// </summary>
        PaymentTypeModel selectedPaymentMethod = null;

        protected override async Task OnInitializedAsync()
        {
            // The handlers are attached before the first await, so a change raised while Config or
            // the support lookup is pending still triggers a refresh.
            OffersService.OnLoanModelChanged += ParentChanged;
            OffersService.OnFundingMethodChanged += ParentChanged;
            OffersService.OnLoanValuesChanged += ParentChanged;

            await Config();

            (string PhoneNumber, string Email, string WebUrl) supportNumberOrUrl = await CompanyConfigurationProvider.GetCompanySupportConfiguration(OffersService.AppId.Value, CancellationToken.None);

            // Picks one of four messages. For example, phone "555-0100" with a blank email takes
            // the second branch and formats Contact_Support with the phone alone. With both values
            // present, Contact_Support_Email receives the phone as argument 0 and the email as
            // argument 1. With neither present, the fixed Contact_Support_NoURL text is used.
            if (!string.IsNullOrWhiteSpace(supportNumberOrUrl.PhoneNumber) && !string.IsNullOrWhiteSpace(supportNumberOrUrl.Email))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support_Email"], supportNumberOrUrl.PhoneNumber, supportNumberOrUrl.Email);
            }
            else if (!string.IsNullOrWhiteSpace(supportNumberOrUrl.PhoneNumber) && string.IsNullOrWhiteSpace(supportNumberOrUrl.Email))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support"], supportNumberOrUrl.PhoneNumber);
            }
            else if (string.IsNullOrWhiteSpace(supportNumberOrUrl.PhoneNumber) && !string.IsNullOrWhiteSpace(supportNumberOrUrl.Email))
            {
                // Uses the same single-argument template as the phone-only case, with the email
                // put in its place.
                ContactSupport = string.Format(MiscStrings["Contact_Support"], supportNumberOrUrl.Email);
            }
            else
            {
                ContactSupport = MiscStrings["Contact_Support_NoURL"];
            }

            // Set last, after both lookups, so the first real render already has the list and the
            // contact text.
            display = true;
        }

        /// <summary>
        /// Goes to the add-card page for the current application. The two false arguments skip a
        /// full page reload and add a new history entry instead of replacing the current one. The
        /// relative path is resolved against the app's base URI.
        /// </summary>
        private void AddCard()
        {
            appId = OffersService.AppId;
            NavigationManager.NavigateTo($"loan-application/{appId}/card/add", false, false);
        }

        /// <summary>
        /// Records the value returned by OffersService.UpdatePaymentMethod instead of the clicked
        /// item. The highlight therefore moves only if that returned object is one of the instances
        /// in paymentMethodsList.
        /// </summary>
        private async Task SelectMethod(PaymentTypeModel method)
        {
            selectedPaymentMethod = await OffersService.UpdatePaymentMethod(method);
            StateHasChanged();
        }

        /// <summary>
        /// Shared handler for all three OffersService events. It re-fetches the methods and then
        /// requests a render, because the change comes from outside this component's own event
        /// handling.
        /// </summary>
        async void ParentChanged(object sender, EventArgs ev)
        {
            await Config();
            StateHasChanged();
        }

        /// <summary>
        /// Loads the methods for the currently selected loan model and application. Both
        /// SelectedLoanModelId and AppId must already have values. Every call replaces the list and
        /// resets the selection to the first item, so a parent change discards an earlier pick. If
        /// the response holds a null or empty list, the previous selection is left as it was.
        /// </summary>
        async Task Config()
        {
            AvailablePaymentMethodsResponse response = null;

            response = await OffersProvider.GetAvailablePaymentMethods(
                OffersService.SelectedLoanModelId.Value,
                OffersService.AppId.Value, 0);

            // Card support is read separately from the list, so the add-card link can appear even
            // when no methods exist yet.
            isAddCardDisabled = !response.IsCardPaymentSupported;

            paymentMethodsList = response.AvailablePaymentMethodList;

            if (paymentMethodsList != null && paymentMethodsList.Count > 0)
            {
                selectedPaymentMethod = paymentMethodsList.First();
            }
        }

        public void Dispose()
        {
            OffersService.OnLoanModelChanged -= ParentChanged;
            OffersService.OnFundingMethodChanged -= ParentChanged;
            OffersService.OnLoanValuesChanged -= ParentChanged;
        }

        /// <summary>
        /// Hand-written render tree. Sequence numbers are fixed literals per call site so the
        /// renderer's diff can match frames between renders, and the same numbers repeat for each
        /// loop item. Each Open call is paired with a CloseElement, and the nesting must stay
        /// balanced when branches are edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!display)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.AddAttribute(2, "style", "text-align: center;");

            if (paymentMethodsList != null && paymentMethodsList.Count > 0)
            {
                foreach (PaymentTypeModel method in paymentMethodsList)
                {
                    // Highlighting uses reference identity. After Config the selection is the
                    // list's own first element, so that element gets the active class.
                    string cssClass = ReferenceEquals(selectedPaymentMethod, method)
                        ? "funding-method-btn active"
                        : "funding-method-btn";

                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "style", "cursor: pointer;");
                    builder.AddAttribute(5, "class", cssClass);
                    // The foreach variable is new in each iteration, so each lambda selects its
                    // own item instead of the last one.
                    builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMethod(method)));

                    // Bank accounts show a university icon, the localised payment name and the
                    // last four characters of the account number. For example, "123456789" has
                    // length 9, and Substring(5) gives "6789".
                    if (method.PaymentType == PaymentType.BankAccount)
                    {
                        builder.OpenElement(10, "div");
                        builder.AddAttribute(11, "style", "display: grid; grid-template-columns: 1fr 10fr;");
                        builder.AddMarkupContent(12, "<div style=\"grid-column: 1;\"><i class=\"fa fa-university\" aria-hidden=\"true\" style=\"font-size: x-large;\"></i></div>");
                        builder.OpenElement(13, "div");
                        builder.AddAttribute(14, "style", "grid-column: 2;");
                        builder.OpenElement(15, "label");
                        // PaymentName is used as the localisation key rather than as display text.
                        builder.AddContent(16, OffersStrings[method.PaymentName].Value);
                        builder.AddContent(17, " ");
                        builder.AddContent(18, method.PaymentAccountNumber.Substring(method.PaymentAccountNumber.Length - 4));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (method.PaymentType == PaymentType.DebitCard)
                    {
                        builder.OpenElement(20, "div");
                        builder.AddAttribute(21, "style", "display: grid; grid-template-columns: 1fr 10fr;");
                        builder.OpenElement(22, "div");
                        builder.AddAttribute(23, "style", "grid-column: 1;");

                        string iconPath = GetCardIconPath(method.CardType);
                        // Unrecognised card types get an empty icon cell, which keeps the
                        // two-column grid aligned.
                        if (iconPath != null)
                        {
                            builder.AddMarkupContent(24, CardIconStart + iconPath + CardIconEnd);
                        }

                        builder.CloseElement();
                        builder.OpenElement(25, "div");
                        builder.AddAttribute(26, "style", "grid-column: 2;");
                        builder.OpenElement(27, "label");
                        builder.AddAttribute(28, "style", "margin-right: .25rem;");
                        builder.AddContent(29, method.PaymentAccountNumber.Substring(method.PaymentAccountNumber.Length - 4));
                        builder.CloseElement();
                        builder.AddContent(30, " ");
                        builder.OpenElement(31, "label");
                        builder.AddContent(32, method.PaymentExpirationDate.Value.ToString("MM/yy"));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(40, "label");
                        builder.AddContent(41, OffersStrings[method.PaymentName].Value);
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }
            }
            else if (isAddCardDisabled)
            {
                builder.OpenElement(50, "label");
                builder.AddContent(51, OffersStrings["no_payment_methods_available"].Value);
                builder.AddContent(52, ". ");
                builder.AddContent(53, ContactSupport);
                builder.CloseElement();
            }

            // Depends only on card support, so the link also appears under a non-empty list.
            if (!isAddCardDisabled)
            {
                builder.AddMarkupContent(60, "<br>");
                builder.OpenElement(61, "label");
                builder.AddAttribute(62, "class", "add-card-link");
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCard));
                builder.AddContent(64, OffersStrings["add_card"].Value);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Returns SVG path data for the four card brands handled here and null for any other
        /// value. A null cardType becomes the enum's default value through GetValueOrDefault and
        /// follows whichever case that value matches.
        /// </summary>
        private static string GetCardIconPath(CardType? cardType)
        {
            switch (cardType.GetValueOrDefault())
            {
                case CardType.Visa:
                    return "M470.1 231.3s7.6 37.2 9.3 45H446c3.3-8.9 16-43.5 16-43.5-.2.3 3.3-9.1 5.3-14.9l2.8 13.4zM576 80v352c0 26.5-21.5 48-48 48H48c-26.5 0-48-21.5-48-48V80c0-26.5 21.5-48 48-48h480c26.5 0 48 21.5 48 48zM152.5 331.2L215.7 176h-42.5l-39.3 106-4.3-21.5-14-71.4c-2.3-9.9-9.4-12.7-18.2-13.1H32.7l-.7 3.1c15.8 4 29.9 9.8 42.2 17.1l35.8 135h42.5zm94.4.2L272.1 176h-40.2l-25.1 155.4h40.1zm139.9-50.8c.2-17.7-10.6-31.2-33.7-42.3-14.1-7.1-22.7-11.9-22.7-19.2.2-6.6 7.3-13.4 23.1-13.4 13.1-.3 22.7 2.8 29.9 5.9l3.6 1.7 5.5-33.6c-7.9-3.1-20.5-6.6-36-6.6-39.7 0-67.6 21.2-67.8 51.4-.3 22.3 20 34.7 35.2 42.2 15.5 7.6 20.8 12.6 20.8 19.3-.2 10.4-12.6 15.2-24.1 15.2-16 0-24.6-2.5-37.7-8.3l-5.3-2.5-5.6 34.9c9.4 4.3 26.8 8.1 44.8 8.3 42.2.1 69.7-20.8 70-53zM528 331.4L495.6 176h-31.1c-9.6 0-16.9 2.8-21 12.9l-59.7 142.5H426s6.9-19.2 8.4-23.3H486c1.2 5.5 4.8 23.3 4.8 23.3H528z";
                case CardType.MasterCard:
                    return "M482.9 410.3c0 6.8-4.6 11.7-11.2 11.7-6.8 0-11.2-5.2-11.2-11.7 0-6.5 4.4-11.7 11.2-11.7 6.6 0 11.2 5.2 11.2 11.7zm-310.8-11.7c-7.1 0-11.2 5.2-11.2 11.7 0 6.5 4.1 11.7 11.2 11.7 6.5 0 10.9-4.9 10.9-11.7-.1-6.5-4.4-11.7-10.9-11.7zm117.5-.3c-5.4 0-8.7 3.5-9.5 8.7h19.1c-.9-5.7-4.4-8.7-9.6-8.7zm107.8.3c-6.8 0-10.9 5.2-10.9 11.7 0 6.5 4.1 11.7 10.9 11.7 6.8 0 11.2-4.9 11.2-11.7 0-6.5-4.4-11.7-11.2-11.7zm105.9 26.1c0 .3.3.5.3 1.1 0 .3-.3.5-.3 1.1-.3.3-.3.5-.5.8-.3.3-.5.5-1.1.5-.3.3-.5.3-1.1.3-.3 0-.5 0-1.1-.3-.3 0-.5-.3-.8-.5-.3-.3-.5-.5-.5-.8-.3-.5-.3-.8-.3-1.1 0-.5 0-.8.3-1.1 0-.5.3-.8.5-1.1.3-.3.5-.3.8-.5.5-.3.8-.3 1.1-.3.5 0 .8 0 1.1.3.5.3.8.3 1.1.5s.2.6.5 1.1zm-2.2 1.4c.5 0 .5-.3.8-.3.3-.3.3-.5.3-.8 0-.3 0-.5-.3-.8-.3 0-.5-.3-1.1-.3h-1.6v3.5h.8V426h.3l1.1 1.4h.8l-1.1-1.3zM576 81v352c0 26.5-21.5 48-48 48H48c-26.5 0-48-21.5-48-48V81c0-26.5 21.5-48 48-48h480c26.5 0 48 21.5 48 48zM64 220.6c0 76.5 62.1 138.5 138.5 138.5 27.2 0 53.9-8.2 76.5-23.1-72.9-59.3-72.4-171.2 0-230.5-22.6-15-49.3-23.1-76.5-23.1-76.4-.1-138.5 62-138.5 138.2zm224 108.8c70.5-55 70.2-162.2 0-217.5-70.2 55.3-70.5 162.6 0 217.5zm-142.3 76.3c0-8.7-5.7-14.4-14.7-14.7-4.6 0-9.5 1.4-12.8 6.5-2.4-4.1-6.5-6.5-12.2-6.5-3.8 0-7.6 1.4-10.6 5.4V392h-8.2v36.7h8.2c0-18.9-2.5-30.2 9-30.2 10.2 0 8.2 10.2 8.2 30.2h7.9c0-18.3-2.5-30.2 9-30.2 10.2 0 8.2 10 8.2 30.2h8.2v-23zm44.9-13.7h-7.9v4.4c-2.7-3.3-6.5-5.4-11.7-5.4-10.3 0-18.2 8.2-18.2 19.3 0 11.2 7.9 19.3 18.2 19.3 5.2 0 9-1.9 11.7-5.4v4.6h7.9V392zm40.5 25.6c0-15-22.9-8.2-22.9-15.2 0-5.7 11.9-4.8 18.5-1.1l3.3-6.5c-9.4-6.1-30.2-6-30.2 8.2 0 14.3 22.9 8.3 22.9 15 0 6.3-13.5 5.8-20.7.8l-3.5 6.3c11.2 7.6 32.6 6 32.6-7.5zm35.4 9.3l-2.2-6.8c-3.8 2.1-12.2 4.4-12.2-4.1v-16.6h13.1V392h-13.1v-11.2h-8.2V392h-7.6v7.3h7.6V416c0 17.6 17.3 14.4 22.6 10.9zm13.3-13.4h27.5c0-16.2-7.4-22.6-17.4-22.6-10.6 0-18.2 7.9-18.2 19.3 0 20.5 22.6 23.9 33.8 14.2l-3.8-6c-7.8 6.4-19.6 5.8-21.9-4.9zm59.1-21.5c-4.6-2-11.6-1.8-15.2 4.4V392h-8.2v36.7h8.2V408c0-11.6 9.5-10.1 12.8-8.4l2.4-7.6zm10.6 18.3c0-11.4 11.6-15.1 20.7-8.4l3.8-6.5c-11.6-9.1-32.7-4.1-32.7 15 0 19.8 22.4 23.8 32.7 15l-3.8-6.5c-9.2 6.5-20.7 2.6-20.7-8.6zm66.7-18.3H408v4.4c-8.3-11-29.9-4.8-29.9 13.9 0 19.2 22.4 24.7 29.9 13.9v4.6h8.2V392zm33.7 0c-2.4-1.2-11-2.9-15.2 4.4V392h-7.9v36.7h7.9V408c0-11 9-10.3 12.8-8.4l2.4-7.6zm40.3-14.9h-7.9v19.3c-8.2-10.9-29.9-5.1-29.9 13.9 0 19.4 22.5 24.6 29.9 13.9v4.6h7.9v-51.7zm7.6-75.1v4.6h.8V302h1.9v-.8h-4.6v.8h1.9zm6.6 123.8c0-.5 0-1.1-.3-1.6-.3-.3-.5-.8-.8-1.1-.3-.3-.8-.5-1.1-.8-.5 0-1.1-.3-1.6-.3-.3 0-.8.3-1.4.3-.5.3-.8.5-1.1.8-.5.3-.8.8-.8 1.1-.3.5-.3 1.1-.3 1.6 0 .3 0 .8.3 1.4 0 .3.3.8.8 1.1.3.3.5.5 1.1.8.5.3 1.1.3 1.4.3.5 0 1.1 0 1.6-.3.3-.3.8-.5 1.1-.8.3-.3.5-.8.8-1.1.3-.6.3-1.1.3-1.4zm3.2-124.7h-1.4l-1.6 3.5-1.6-3.5h-1.4v5.4h.8v-4.1l1.6 3.5h1.1l1.4-3.5v4.1h1.1v-5.4zm4.4-80.5c0-76.2-62.1-138.3-138.5-138.3-27.2 0-53.9 8.2-76.5 23.1 72.1 59.3 73.2 171.5 0 230.5 22.6 15 49.5 23.1 76.5 23.1 76.4.1 138.5-61.9 138.5-138.4z";
                case CardType.Discover:
                    return "M520.4 196.1c0-7.9-5.5-12.1-15.6-12.1h-4.9v24.9h4.7c10.3 0 15.8-4.4 15.8-12.8zM528 32H48C21.5 32 0 53.5 0 80v352c0 26.5 21.5 48 48 48h480c26.5 0 48-21.5 48-48V80c0-26.5-21.5-48-48-48zm-44.1 138.9c22.6 0 52.9-4.1 52.9 24.4 0 12.6-6.6 20.7-18.7 23.2l25.8 34.4h-19.6l-22.2-32.8h-2.2v32.8h-16zm-55.9.1h45.3v14H444v18.2h28.3V217H444v22.2h29.3V253H428zm-68.7 0l21.9 55.2 22.2-55.2h17.5l-35.5 84.2h-8.6l-35-84.2zm-55.9-3c24.7 0 44.6 20 44.6 44.6 0 24.7-20 44.6-44.6 44.6-24.7 0-44.6-20-44.6-44.6 0-24.7 20-44.6 44.6-44.6zm-49.3 6.1v19c-20.1-20.1-46.8-4.7-46.8 19 0 25 27.5 38.5 46.8 19.2v19c-29.7 14.3-63.3-5.7-63.3-38.2 0-31.2 33.1-53 63.3-38zm-97.2 66.3c11.4 0 22.4-15.3-3.3-24.4-15-5.5-20.2-11.4-20.2-22.7 0-23.2 30.6-31.4 49.7-14.3l-8.4 10.8c-10.4-11.6-24.9-6.2-24.9 2.5 0 4.4 2.7 6.9 12.3 10.3 18.2 6.6 23.6 12.5 23.6 25.6 0 29.5-38.8 37.4-56.6 11.3l10.3-9.9c3.7 7.1 9.9 10.8 17.5 10.8zM55.4 253H32v-82h23.4c26.1 0 44.1 17 44.1 41.1 0 18.5-13.2 40.9-44.1 40.9zm67.5 0h-16v-82h16zM544 433c0 8.2-6.8 15-15 15H128c189.6-35.6 382.7-139.2 416-160zM74.1 191.6c-5.2-4.9-11.6-6.6-21.9-6.6H48v54.2h4.2c10.3 0 17-2 21.9-6.4 5.7-5.2 8.9-12.8 8.9-20.7s-3.2-15.5-8.9-20.5z";
                case CardType.AmericanExpress:
                    return "M48 480C21.49 480 0 458.5 0 432V80C0 53.49 21.49 32 48 32H528C554.5 32 576 53.49 576 80V82.43H500.5L483.5 130L466.6 82.43H369.4V145.6L341.3 82.43H262.7L181 267.1H246.8V430.9H450.5L482.4 395.8L514.3 430.9H576V432C576 458.5 554.5 480 528 480H48zM482.6 364L440.4 410.3H390.5L458 338.6L390.5 266.1H441.9L483.4 312.8L525.4 266.1H576L508 338.2L576 410.3H524.6L482.6 364zM576 296.9V380.2L536.7 338.3L576 296.9zM307.6 377.1H390.6V410.3H268.6V267.1H390.6V300.2H307.6V322.6H388.5V354.9H307.6V377.2V377.1zM537.3 145.7L500.4 246.3H466L429.2 146V246.3H390.5V103H451.7L483.6 192.3L515.8 103H576V246.3H537.3V145.7zM334.5 217.6H268.6L256.7 246.3H213.7L276.1 103H327.3L390.6 246.3H346.5L334.5 217.6zM301.5 138.5L282 185.4H320.9L301.5 138.5z";
                default:
                    return null;
            }
        }
    }
}
