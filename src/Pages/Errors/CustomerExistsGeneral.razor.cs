/*
 * Renders the page shown when an applicant matches an existing customer, with a login link, a
 * password-reset link and a support sentence. OnInitializedAsync fills the fields in order. It
 * reads the new-portal feature flag to choose the portal base URL for both links, then builds the
 * optional greeting from NamePrompt, then loads the company support settings for ApplicationId to
 * pick the support sentence. BuildRenderTree only reads those fields. While the awaits are pending
 * it renders whatever they hold at that moment, including their initial values.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors
{
    /// <summary>
    /// The two routes let the name segment be left off; without it NamePrompt stays null and the
    /// greeting is skipped.
    /// </summary>
    [Route("/errors/customer_exists_general_prompt/{ApplicationId:guid}/{NamePrompt}")]
    [Route("/errors/customer_exists_general_prompt/{ApplicationId:guid}")]
    public class CustomerExistsGeneral : ComponentBase
    {
        [Parameter]
        public Guid ApplicationId { get; set; }

        [Parameter]
        public string? NamePrompt { get; set; }

        [Inject]
        private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }
        [Inject]
        private SystemProvider SystemProvider { get; set; }
        [Inject]
        private IStringLocalizer<MiscStrings> MiscStrings { get; set; }
        [Inject]
        private SessionContext SessionContext { get; set; }

        private String contactSupport;
        private string salutation;
        private string loginLink = String.Empty;
        private string forgotPasswordLink = String.Empty;
        private bool isLoading = false;
        private bool useNewCustomerPortal = false;

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            try
            {
                // One flag value drives both links, so login and password reset always point at
                // the same portal: BlazorCustomerPortalUrl when the flag is on, CustomerPortalUrl
                // otherwise. Neither link carries the application id.
                useNewCustomerPortal = await SystemProvider.GetFeatureFlag(Zenlaria.Lms.Api.Enumeration.SystemFlag.NewCustomerPortal);
                loginLink = useNewCustomerPortal
                    ? SessionContext.RelatedProducts.BlazorCustomerPortalUrl + "/login"
                    : SessionContext.RelatedProducts.CustomerPortalUrl + "/login";
                forgotPasswordLink = useNewCustomerPortal
                    ? SessionContext.RelatedProducts.BlazorCustomerPortalUrl + "/password-reset/search"
                    : SessionContext.RelatedProducts.CustomerPortalUrl + "/password-reset/search";

                // An empty salutation is the signal BuildRenderTree checks to leave out the bold
                // greeting element.
                if (string.IsNullOrEmpty(NamePrompt))
                {
                    salutation = string.Empty;
                }
                else
                {
                    // Example: "Hey {0}!" and NamePrompt "Ann" give "Hey Ann!".
                    salutation = MiscStrings["Hey", NamePrompt]; 
                }

                // The support settings are looked up per application. Below, whitespace-only
                // values count as missing. For example, a Phone with a blank Email selects the
                // single-value Contact_Support text formatted with the phone, both present select
                // Contact_Support_Email with phone then email, and both blank fall through to
                // Contact_Support_NoURL.
                var config = await CompanyConfigurationProvider.GetCompanySupportConfiguration(ApplicationId, CancellationToken.None);
                // contact support
                if (!string.IsNullOrWhiteSpace(config.Phone) && !string.IsNullOrWhiteSpace(config.Email))
                {
                    contactSupport = string.Format(MiscStrings["Contact_Support_Email"], args: [config.Phone, config.Email]);
                }
                else if (!string.IsNullOrWhiteSpace(config.Phone) && string.IsNullOrWhiteSpace(config.Email))
                {
                    contactSupport = string.Format(MiscStrings["Contact_Support"], config.Phone);
                }
                else if (string.IsNullOrWhiteSpace(config.Phone) && !string.IsNullOrWhiteSpace(config.Email))
                {
                    contactSupport = string.Format(MiscStrings["Contact_Support"], config.Email);
                }
                else // no contact information available at all
                {
                    contactSupport = MiscStrings["Contact_Support_NoURL"];
                }
            }
            finally
            {
                // Runs even when a lookup throws, so the flag is cleared on failure as well as on
                // success.
                isLoading = false;
            }
            await base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position, not per emitted item. The greeting
            // block therefore keeps 3 and 4 whether or not it renders, and Blazor can diff the
            // rest of the tree consistently.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.OpenElement(2, "p");
            // The greeting, message and both links all sit inside the paragraph opened at sequence
            // 2, which closes after the reset link.
            if (!string.IsNullOrEmpty(salutation))
            {
                builder.OpenElement(3, "b");
                builder.AddContent(4, salutation);
                builder.CloseElement();
            }
            builder.OpenElement(5, "p");
            builder.AddContent(6, MiscStrings["Account_Exists_Msg"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\r\n\t\t");
            builder.OpenElement(8, "a");
            builder.AddAttribute(9, "href", loginLink);
            builder.AddContent(10, MiscStrings["Login_Here"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(11, " <br>\r\n\t\t");
            builder.OpenElement(12, "a");
            builder.AddAttribute(13, "href", forgotPasswordLink);
            builder.AddContent(14, MiscStrings["Reset_Password"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(15, " <br>");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n\t");
            builder.OpenElement(17, "p");
            // Shows the support sentence chosen in OnInitializedAsync.
            builder.AddContent(18, contactSupport);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
