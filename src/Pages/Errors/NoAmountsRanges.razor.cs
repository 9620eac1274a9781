/*
 * Shows a fixed "No amounts or ranges set." notice with a Home button that leads to the customer
 * portal. The button runs GotoCustomerPortal, which looks up the portal URL and tries to create a
 * handoff to it. When no complete handoff comes back, it falls back to a full page load of the
 * portal root.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Shared.Api.Models;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors
{
    [Route("/errors/no-amounts-or-ranges")]
    public class NoAmountsRanges : ComponentBase
    {
        private bool isLoading = false;

        [Inject]
        private IHandoffProvider HandoffProvider { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private SessionContext SessionContext { get; set; }

        [Inject]
        private IProfileService ProfileService { get; set; }

        /// <summary>
        /// Throws when no portal URL is known. The handoff request targets the portal's authority
        /// and its "home" page. A URL that is not absolute makes new Uri throw inside the try, so
        /// it is treated like a failed handoff.
        /// </summary>
        private async Task GotoCustomerPortal()
        {
            string customerPortalUrl = await ProfileService.GetCustomerPortalProductUrl();

            if (string.IsNullOrWhiteSpace(customerPortalUrl))
            {
                throw new Exception("No customer portal url was found");
            }

            PreparedHandoffRequest? handoff = null;
            try
            {
                handoff = await HandoffProvider.CreateHandOff(targetDomain: new Uri(customerPortalUrl).Authority, targetPage: "home");
            }
            catch
            {
                // Any failure of the handoff call is absorbed here and leads to the fallback
                // navigation below.
                handoff = null;
            }

            // The handoff is used only when the result, its token and its URL are all present; any
            // partial result takes the fallback.
            if (handoff is not null && handoff.Token is not null && handoff.HandoffUrl is not null)
            {
                NavigationManager.NavigateTo(handoff.HandoffUrl);
            }
            else
            {
                // forceLoad makes the browser fetch the portal page instead of routing within this
                // app; the added slash targets the portal root.
                NavigationManager.NavigateTo($"{customerPortalUrl}/", forceLoad: true);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            if (isLoading)
            {
                builder.OpenComponent<LoadingSpinner>(2);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(3, "<div class=\"row mb-3 text-center\"><i class=\"fa fa-exclamation-triangle text-danger\" aria-hidden=\"true\" style=\"font-size: xxx-large;\"></i></div>\r\n        ");
                builder.AddMarkupContent(4, "<div class=\"row mb-3 justify-content-center\"><div class=\"col-6\">\r\n                No amounts or ranges set.\r\n            </div></div>\r\n        ");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "row");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col text-center");
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "class", "btn btn-outline-danger");
                // Created with this component as the receiver, so the component re-renders after
                // the handler's task completes.
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GotoCustomerPortal));
                builder.AddContent(12, "Home");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
