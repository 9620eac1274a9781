/*
 * Sets up the automatic-payment section of an offer and keeps its autopay state in step with
 * OffersService. Config runs once on initialization. It picks English or Spanish from the browser
 * culture, forces autopay on when the selected loan model's offer requires it, and loads the
 * disclosure and message texts from client configuration. Toggling autopay goes through the
 * service, and for electronic payments it may replace the message. Loan-model and funding-method
 * changes clear the autopay-required notice, and Dispose removes those two subscriptions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers.DecisionEngine;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers;

public partial class AutomaticPayments
{
    /// <summary>
    /// Set only after Config completes, so the section renders its content once all texts and flags
    /// are loaded.
    /// </summary>
    private bool display;
    private bool isAutoPayEnforcedByLoanModel;
    private bool isAutoPay;
    /// <summary>
    /// Copied from the service at setup and cleared by OnParentChanges.
    /// </summary>
    private bool displayAutopayRequired;
    private string autoPayMessage = string.Empty;
    private string electronicAutoPaymentText = string.Empty;
    private readonly AppJavascript appJavascript;
    private ClientConfigurationModel clientConfiguration = new();
    private LanguageType languageType = LanguageType.English;

    [Parameter]
    public int SectionId { get; set; } = default!;

    [Inject]
    private IStringLocalizer<OffersStrings> OffersStrings { get; set; }

    [Inject]
    private OffersService OffersService { get; set; } = default!;

    [Inject]
    private LoanApplicationConfigurationProvider ConfigurationProvider { get; set; }

    [Inject]
    private AppJavascript AppJavascript { get; set; }

    [Inject]
    private LoanApplicationService LoanApplicationService { get; set; } = default!;

    /// <summary>
    /// The handlers are attached after Config, so loan-model or funding-method changes raised
    /// during setup do not clear the notice.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Config();
        display = true;
        OffersService.OnLoanModelChanged += OnParentChanges;
        OffersService.OnFundingMethodChanged += OnParentChanges;
    }

    /// <summary>
    /// isAutoPay takes the value SetIsAutoPay returns, not the requested one. The message is
    /// replaced only for an electronic payment method on an application with IsOmniaPayAch set.
    /// AppId must have a value here, because .Value is read.
    /// </summary>
    private async Task AutoPayChanged(bool isAutoPaySet)
    {
        isAutoPay = await OffersService.SetIsAutoPay(isAutoPaySet);

        if (OffersService.SelectedPaymentMethod is not null && OffersService.SelectedPaymentMethod.PaymentType == PaymentType.ElectronicType)
        {
            var loanApplication = await LoanApplicationService.Load(OffersService.AppId.Value, CancellationToken.None);
            if (loanApplication.IsOmniaPayAch)
            {
                autoPayMessage = "By clicking submit, you authorize us to debit the bank account indicated above for the amounts noted on the schedule. You understand that this authorization will remain in effect until the scheduled end date, or until you cancel it in writing, whichever comes first. You also agree to notify us in writing of any changes in your account information or termination of this authorization at least 15 days prior to the next scheduled payment date. The amount of each transaction in the schedule will be presented to your bank on the scheduled date. If any of the scheduled payment dates falls on a weekend or holiday, you understand that the payment may be executed on the next business day.";
            }
        }
    }

    /// <summary>
    /// Only the exact culture "en-US" selects English. Any other non-null culture selects Spanish,
    /// and null keeps the English default.
    /// </summary>
    private async Task Config()
    {
        string culture = await AppJavascript.GetCulture();
        if (culture is not null)
        {
            languageType = culture.Equals("en-US") ? LanguageType.English : LanguageType.Spanish;
        }

        // The offer is matched by the selected loan model. If none matches, autopay is left
        // untouched.
        var decisionEngineOffer = OffersService.Offers.Where(x => x.LoanModelId == OffersService.SelectedLoanModelId).FirstOrDefault();
        displayAutopayRequired = OffersService.DisplayAutopayRequired;
        if (decisionEngineOffer is not null)
        {
            isAutoPayEnforcedByLoanModel = decisionEngineOffer.IsEnrollAutoPayments;
            // An enforced loan model sets autopay locally and in the service, so both agree before
            // first render.
            if (isAutoPayEnforcedByLoanModel)
            {
                isAutoPay = isAutoPayEnforcedByLoanModel;
                await OffersService.SetIsAutoPay(true);
            }
        }

        clientConfiguration = await ConfigurationProvider.GetClientConfiguration();
        // The disclosure text stays empty when no ElectronicAutoPayment entry exists.
        var configuration = clientConfiguration.Configurations.FirstOrDefault(x => x.ConfigurationType == CustomerPortalConfigurationType.ElectronicAutoPayment);
        if (configuration is not null)
        {
            electronicAutoPaymentText = languageType == LanguageType.Spanish ? configuration.SpanishValue : configuration.Value;
        }

        var defaultAutoPaymentMessage  = clientConfiguration.Configurations.Where(x => x.ConfigurationType == CustomerPortalConfigurationType.EnrollAutoPay).FirstOrDefault();
        // The blank check looks only at the English Value. An entry with a Spanish value but a
        // blank English one still falls back to the localized default.
        if(defaultAutoPaymentMessage is null || string.IsNullOrWhiteSpace(defaultAutoPaymentMessage.Value))
        {
            autoPayMessage = OffersStrings["default_autopay_message"];
        }
        else
        {
            autoPayMessage = languageType == LanguageType.Spanish ? defaultAutoPaymentMessage.SpanishValue : defaultAutoPaymentMessage.Value;
        }
    }

    /// <summary>
    /// Any loan-model or funding-method change hides the autopay-required notice for the rest of
    /// the component's life, and the component re-renders because the call comes from a service
    /// event.
    /// </summary>
    private void OnParentChanges(object? sender, EventArgs ev)
    {
        displayAutopayRequired = false;
        StateHasChanged();
    }

    /// <summary>
    /// Unsubscribes the handlers so that the service, which outlives this component, stops calling
    /// into it.
    /// </summary>
    public void Dispose()
    {
        OffersService.OnLoanModelChanged -= OnParentChanges;
        OffersService.OnFundingMethodChanged -= OnParentChanges;
    }
}
