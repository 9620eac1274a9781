/*
 * Renders the page that asks an applicant who matches an existing account to log in, and can
 * optionally send them there automatically. Blazor assigns the route and query parameters before
 * initialization, so the autoRedirect flag is already parsed when OnInitializedAsync starts. That
 * method first builds loginLink: it accepts the caller's targetURL only when IsPortalUrl approves
 * it and otherwise picks a portal by feature flag. It then awaits the delayed redirect when
 * requested, and only afterwards builds the greeting and the support text. BuildRenderTree shows
 * the greeting, the login link, a redirect note when the flag is on, and the support sentence.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Serilog;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors
{
    [Route("/errors/customer_exists_login_prompt/{ApplicationId:guid}/{NamePrompt}")]
    public class CustomerExistsLogin : ComponentBase
    {
        [Parameter]
        public string? NamePrompt { get; set; }
        /// <summary>
        /// Read from the targetURL query string; it becomes the login link only after IsPortalUrl
        /// accepts it.
        /// </summary>
        [SupplyParameterFromQuery(Name = "targetURL")]
        [Parameter]
        public string? TargetURL { get; set; }

        [SupplyParameterFromQuery(Name = "autoRedirect")]
        [Parameter]
        public string? AutoRedirect
        {
            // The getter reports the parsed flag as bool.ToString renders it, "True" or "False",
            // not the raw query text.
            get { return autoRedirect.ToString(); }
            set
            {
                // A missing query value turns the redirect off. Otherwise the value is trimmed,
                // upper-cased and matched by prefix, so " true " and "TRUE" both give true while
                // "yes" or "1" give false.
                if (value == null)
                {
                    autoRedirect = false;
                        return;
                }
                // Set only when value equals "true" or "True"
                autoRedirect = value.Trim().ToUpper().StartsWith("TRUE");
            }
        }
        [Parameter]
        public Guid ApplicationId { get; set; }


        [Inject]
        private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }
        [Inject]
        private IStringLocalizer<MiscStrings> MiscStrings {get; set;}
        [Inject]
        private Navigation Navigation { get; set; }
        [Inject]
        private SystemProvider SystemProvider { get; set; }
        [Inject]
        private SessionContext SessionContext { get; set; }

        private String contactSupport;
        private string loginLink = String.Empty;
        private string salutation;
        private bool autoRedirect = false;
        private bool useNewCustomerPortal = false;
        private bool isLoading = false;

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            try
            {
                // A blank target, or one that IsPortalUrl rejects, falls back to the configured
                // portal. With the flag on, the new portal's login link gets no application id;
                // the older portal's link carries the id as its app query value.
                if (string.IsNullOrWhiteSpace(TargetURL) || !IsPortalUrl(TargetURL))
                {
                    useNewCustomerPortal = await SystemProvider.GetFeatureFlag(Zenlaria.Lms.Api.Enumeration.SystemFlag.NewCustomerPortal);
                    loginLink = useNewCustomerPortal
                        ? SessionContext.RelatedProducts.BlazorCustomerPortalUrl + "/login"
                        : $"{SessionContext.RelatedProducts.CustomerPortalUrl}/login?app={ApplicationId}";
                }
                else{
                    // An accepted target gets the application id appended as an app query value,
                    // so "/login" becomes "/login?app=" followed by the Guid.
                    loginLink = $"{TargetURL}?app={ApplicationId}";
                }

                // The redirect is requested only after loginLink is final, so it always uses the
                // chosen link. It is awaited before the greeting and the support lookup, so those
                // steps wait until RedirectAfterDelay returns; the 5 is passed through unchanged.
                if (autoRedirect)
                {
                    await Navigation.RedirectAfterDelay(5, loginLink);
                }
                if (string.IsNullOrEmpty(NamePrompt))
                {
                    salutation = string.Empty;
                }
                else
                {
                    salutation = MiscStrings["Hey", NamePrompt];
                }
                
                // Whitespace-only Phone or Email counts as absent. Both present fill
                // Contact_Support_Email, exactly one fills the single-value Contact_Support text,
                // and neither gives Contact_Support_NoURL.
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
                isLoading = false;
            }

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Decides whether a caller-supplied URL may become the login link. Site-relative paths
        /// pass, except those starting with "//" or "/\", which browsers can read as naming another
        /// host. Absolute URLs must use http or https, and their authority (host plus any
        /// non-default port) must equal the authority of BlazorCustomerPortalUrl or
        /// CustomerPortalUrl, ignoring case. Anything else, including text that does not parse,
        /// returns false.
        /// </summary>
        private bool IsPortalUrl(string url)
        {
            var value = url.Trim();
            if (value.StartsWith("/") && !value.StartsWith("//") && !value.StartsWith("/\\"))
            {
                return true;
            }
            if (!Uri.TryCreate(value, UriKind.Absolute, out var target)
                || (target.Scheme != Uri.UriSchemeHttps && target.Scheme != Uri.UriSchemeHttp))
            {
                return false;
            }
            foreach (var portal in new[] { $"{SessionContext.RelatedProducts.BlazorCustomerPortalUrl}", $"{SessionContext.RelatedProducts.CustomerPortalUrl}" })
            {
                // A portal setting that is empty or not an absolute URI fails TryCreate and is
                // skipped rather than matched.
                if (Uri.TryCreate(portal, UriKind.Absolute, out var portalUri)
                    && string.Equals(portalUri.Authority, target.Authority, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.OpenElement(2, "p");
            builder.OpenElement(3, "b");
            builder.AddContent(4, MiscStrings["Hey", NamePrompt].Value);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n        ");
            builder.OpenElement(9, "p");
            builder.AddContent(10, MiscStrings["SingleMatchWithAccount"].Value);
            builder.AddContent(11, " ");
            builder.OpenElement(12, "a");
            builder.AddAttribute(13, "href", loginLink);
            builder.AddContent(14, MiscStrings["LoginLink"].Value);
            builder.CloseElement();
            builder.CloseElement();
            // The note is added inside the outer paragraph, after the link paragraph closes, and
            // only when the parsed flag is on.
            if (autoRedirect)
            {
                builder.AddMarkupContent(15, "<span> if you are not automatically redirected.</span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n\r\n\t");
            builder.OpenElement(17, "p");
            // Shows the support sentence chosen during initialization.
            builder.AddContent(18, contactSupport);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
