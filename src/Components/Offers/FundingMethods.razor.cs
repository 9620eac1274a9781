/*
 * Blazor component code-behind that lists the funding methods of a loan offer, lets the user
 * choose one or go to the add-card page, and keeps its copies of the list, the selection and the
 * add-card flag in step with OffersService. Initialization runs in order: it loads the configured
 * funding-method text in the browser's language, takes the current state from the service,
 * subscribes to the service's change event, builds the contact-support message, and then sets the
 * display flag. Dispose removes the event subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers
{
    public partial class FundingMethods : IDisposable
    {
        [Parameter] public int SectionId { get; set; }

        [Inject] private IStringLocalizer<OffersStrings> OffersStrings { get; set; }
        [Inject] private IStringLocalizer<MiscStrings> MiscStrings { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private OffersService OffersService { get; set; }
        [Inject] private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }
        [Inject] private LoanApplicationConfigurationProvider ConfigurationProvider { get; set; }
        [Inject] private AppJavascript AppJavascript { get; set; }

        private (string supportEmail, string supportPhoneNumber, string supportUrl) supportNumberOrUrl = (string.Empty, string.Empty, string.Empty);
        private string ContactSupport = string.Empty;
        /// <summary>
        /// Set to true only at the end of OnInitializedAsync, after every awaited load has
        /// completed.
        /// </summary>
        private bool display;
        private Guid? appId;
        private bool isAddCardDisabled;
        private List<FundingMethod> fundingMethodsList;
        private FundingMethod selectedFundingMethod;
        private readonly AppJavascript appJavascript;
        private string fundingMethodText = string.Empty;
        private ClientConfigurationModel clientConfiguration = new ClientConfigurationModel();
        private LanguageType languageType;

        protected async override Task OnInitializedAsync()
        {
            await Config();
            // Each service change re-copies the three values in OnLoanModelChanged. Dispose must
            // remove this handler so the service does not keep calling a disposed component.
            OffersService.OnLoanModelChanged += OnLoanModelChanged;
            fundingMethodsList = OffersService.FundingMethodsList;
            selectedFundingMethod = OffersService.SelectedFundingMethod;
            isAddCardDisabled = OffersService.IsAddCardDisabled;
            (string supportPhoneNumber, string supportEmail, string supportUrl) support = await CompanyConfigurationProvider.GetCompanySupportConfiguration(OffersService.AppId.Value, CancellationToken.None);

            // Whitespace-only values count as missing. If both values are present, phone fills {0}
            // and email fills {1} of Contact_Support_Email. If only one is present, it fills
            // Contact_Support. If neither is present, Contact_Support_NoURL is used. The support
            // URL is never read.
            if (!string.IsNullOrWhiteSpace(support.supportPhoneNumber) && !string.IsNullOrWhiteSpace(support.supportEmail))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support_Email"], support.supportPhoneNumber, support.supportEmail);
            }
            else if (!string.IsNullOrWhiteSpace(support.supportPhoneNumber) && string.IsNullOrWhiteSpace(support.supportEmail))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support"], support.supportPhoneNumber);
            }
            else if (string.IsNullOrWhiteSpace(support.supportPhoneNumber) && !string.IsNullOrWhiteSpace(support.supportEmail))
            {
                ContactSupport = string.Format(MiscStrings["Contact_Support"], support.supportEmail);
            }
            else
            {
                ContactSupport = MiscStrings["Contact_Support_NoURL"];
            }

            display = true;
        }

        private async Task Config()
        {
            clientConfiguration = await ConfigurationProvider.GetClientConfiguration();
            // Only the first FundingMethod entry is used. If there is none, fundingMethodText
            // stays empty.
            var autoConfig = clientConfiguration.Configurations.FirstOrDefault(x =>
            x.ConfigurationType == CustomerPortalConfigurationType.FundingMethod);

            if (autoConfig != null)
            {
                string culture = await AppJavascript.GetCulture();

                if (culture != null)
                {
                    // Only the exact string "en-US" selects English. Any other non-null culture,
                    // such as "en-GB", selects Spanish and shows SpanishValue. A null culture
                    // falls back to Value.
                    languageType = culture.Equals("en-US") ? LanguageType.English : LanguageType.Spanish;
                    fundingMethodText = languageType == LanguageType.Spanish ? autoConfig.SpanishValue : autoConfig.Value;
                }
                else
                {
                    fundingMethodText = autoConfig.Value;
                }
            }
        }

        private void AddCard()
        {
            // appId is assigned only here, so SelectMethod passes null until AddCard has run.
            appId = OffersService.AppId;
            // With a Guid, the target is "loan-application/{guid}/card/add", resolved against the
            // base URI. Passing false means no full page reload.
            NavigationManager.NavigateTo($"loan-application/{appId}/card/add", false);
        }

        private async Task SelectMethod(FundingMethod method)
        {
            // The selection becomes whatever the service returns, not necessarily the method that
            // was clicked.
            selectedFundingMethod = await OffersService.UpdateFundingMethod(method, appId);
            StateHasChanged();
        }

        /// <summary>
        /// Raised by OffersService. Refreshes the local copies and re-renders so the view matches
        /// the service state.
        /// </summary>
        private void OnLoanModelChanged(object sender, EventArgs ev)
        {
            fundingMethodsList = OffersService.FundingMethodsList;
            selectedFundingMethod = OffersService.SelectedFundingMethod;
            isAddCardDisabled = OffersService.IsAddCardDisabled;
            StateHasChanged();
        }

        public void Dispose()
        {
            OffersService.OnLoanModelChanged -= OnLoanModelChanged;
        }
    }
}
