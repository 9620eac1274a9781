/*
 * Shows an error page for a missing loan application configuration and names a support phone
 * number when one is available. OnInitializedAsync loads the company support settings without an
 * application id, formats the phone with FormatPhoneNumber, and sets display to "phone" or
 * "generic". Only then does it clear isLoading. Until that point BuildRenderTree shows a spinner;
 * afterwards it picks the message by display.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Serilog;
using System.Globalization;
using Zenlaria.App.Components.Helper;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors
{
    [Route("/errors/loan-app-config-notfound")]
    public class LoanAppConfigNotFound : ComponentBase
    {
        [Inject]
        IStringLocalizer<LoanApplicationStrings> LoanAppStrings { get; set; }
        [Inject]
        CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }

        private bool isLoading = true;
        /// <summary>
        /// Holds the tuple returned by the support lookup; only its phone member is read here.
        /// </summary>
        private (string phone, string email, string URL) CompanySupportConfigs { get; set; } = (string.Empty, string.Empty, string.Empty);
        private string phone = string.Empty;
        private string display = string.Empty;
        
        protected override async Task OnInitializedAsync()
        {
            CompanySupportConfigs = await CompanyConfigurationProvider.GetCompanySupportConfiguration(CancellationToken.None);
            // A null or empty phone skips formatting and leaves the phone field empty.
            if(!string.IsNullOrEmpty(CompanySupportConfigs.phone.ToString()))
            {
                phone = CompanySupportConfigs.phone.ToString();
                phone = FormatPhoneNumber(phone);
            }
            
            // The mode depends on the formatted value, so a number that FormatPhoneNumber turns
            // into an empty string also ends in the generic message.
            if (!string.IsNullOrEmpty(phone))
            {
                display = "phone";
            }
            else
            {
                display = "generic";
            }
            // Cleared only after display is set, so the render that follows sees a chosen mode
            // rather than an empty one.
            isLoading = false;
        }
        /// <summary>
        /// Returns an empty string for blank input, or when FormattedDisplay yields null. Otherwise
        /// it parses the number in the current culture and returns its display form for that
        /// culture, passing the shared Serilog logger to both calls.
        /// </summary>
        private string FormatPhoneNumber(string phoneNumber)
        {
            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                var logger = Log.Logger;
                PhoneNumber number = new(phoneNumber, CultureInfo.CurrentCulture, logger);
                return number.FormattedDisplay(CultureInfo.CurrentCulture, false, false, string.Empty, logger) ?? string.Empty;
            }
            else
                return string.Empty;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The logo image sits outside the container and renders in every state, including
            // while loading.
            builder.AddMarkupContent(0, "<div><img class=\"client-logo\"></div>\r\n\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container");
            if (isLoading)
            {
                builder.OpenComponent<LoadingSpinner>(3);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(4, "<div class=\"row mb-3 text-center\"><i class=\"fa fa-exclamation-triangle text-danger\" aria-hidden=\"true\" style=\"font-size: xxx-large;\"></i></div>");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "row mb-3 justify-content-center");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col-6");
                builder.OpenElement(9, "p");
                builder.AddAttribute(10, "style", "text-align: center;");
                // In phone mode the text is three pieces placed back to back: the not-found
                // message, the formatted number and the for_assistance text. Any spacing between
                // them has to come from the resource strings.
                if (display == "phone")
                {
                    builder.AddContent(11, LoanAppStrings["loan_app_config_notfound"].Value);
                    builder.AddContent(12, phone);
                    builder.AddContent(13, LoanAppStrings["for_assistance"].Value);
                }
                if (display == "generic")
                {
                    builder.AddContent(14, LoanAppStrings["generic_error"].Value);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
