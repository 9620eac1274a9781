/*
 * Renders the page that asks an applicant who matches a known customer without a portal account to
 * register, with a registration link and a support sentence. OnInitializedAsync reads the
 * new-portal feature flag to pick the registration URL, builds the greeting, then picks a support
 * sentence from the company settings for ApplicationId. BuildRenderTree reads the link and the
 * support text from those fields.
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
    /// Only this route is declared, so the name segment is required to reach the page.
    /// </summary>
    [Route("/errors/customer_exists_register_prompt/{ApplicationId:guid}/{NamePrompt}")]
    public class CustomerExistsRegister : ComponentBase
    {
        [Parameter]
        public Guid ApplicationId { get; set; }

        [Parameter]
        public string? NamePrompt { get; set; }

        [Inject]
        private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }
        [Inject]
        private IStringLocalizer<MiscStrings> MiscStrings { get; set; }
        [Inject]
        private SystemProvider SystemProvider { get; set; }

        [Inject]
        private SessionContext SessionContext { get; set; }

        private String contactSupport;
        private string registerLink = string.Empty;
        private string salutation;
        private bool isLoading = false;
        private bool useNewCustomerPortal = false;

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            try
            {
                useNewCustomerPortal = await SystemProvider.GetFeatureFlag(Zenlaria.Lms.Api.Enumeration.SystemFlag.NewCustomerPortal);

                // With the flag on, the link is BlazorCustomerPortalUrl plus "/search", with no
                // application id. Otherwise it is CustomerPortalUrl plus
                // "/registration/search?app=" followed by the id in its default hyphenated Guid
                // text.
                registerLink = useNewCustomerPortal
                    ? SessionContext.RelatedProducts.BlazorCustomerPortalUrl + "/search"
                    : SessionContext.RelatedProducts.CustomerPortalUrl + "/registration/search?app=" + ApplicationId.ToString();

                // An empty name gives an empty greeting; a non-empty one is formatted into the
                // localized Hey text.
                if (string.IsNullOrEmpty(NamePrompt))
                {
                    salutation = string.Empty;
                }
                else
                {
                    salutation = MiscStrings["Hey", NamePrompt];
                }

                // Whitespace-only values count as absent. For example, a Phone of spaces with an
                // Email set is treated as email only, giving Contact_Support formatted with the
                // email. Both present use Contact_Support_Email, and neither gives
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
                // Runs even when a lookup throws, so the flag is cleared in every outcome.
                isLoading = false;
            }

            await base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            // This paragraph holds the greeting and the inner message-and-link paragraph. It
            // closes at the third CloseElement below, before the support paragraph.
            builder.OpenElement(2, "p");
            builder.OpenElement(3, "b");
            builder.AddContent(4, MiscStrings["Hey", NamePrompt].Value);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n\t\t");
            builder.OpenElement(9, "p");
            builder.AddContent(10, MiscStrings["SingleMatchNoAccount"].Value);
            builder.AddContent(11, " ");
            builder.OpenElement(12, "a");
            // registerLink is still empty for any render that happens before the feature-flag
            // await completes.
            builder.AddAttribute(13, "href", registerLink);
            builder.AddContent(14, MiscStrings["RegisterLink"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n\r\n\t");
            builder.OpenElement(16, "p");
            builder.AddContent(17, contactSupport);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
