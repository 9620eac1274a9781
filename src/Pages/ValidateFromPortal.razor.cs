/*
 * Handles arrivals from the customer portal: it resolves an application and passes control to
 * Navigation, rendering only a spinner meanwhile. ValidateFromPortalExisting checks access to the
 * application id in the route. It opens the application at the General section on success and
 * opens the access-error page otherwise. ValidateFromPortalNew creates an application, reusing an
 * existing one if creation throws, and opens it at the section given in the route.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using System;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using System.Threading;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages
{
    [Route("/validate-from-portal/{ApplicationId:guid}")]
    public class ValidateFromPortalExisting : ComponentBase
    {
        [Parameter]
        public Guid ApplicationId { get; set; }

        [Inject]
        private LoanApplicationProvider ApplicationProvider { get; set; }
        [Inject]
        private SessionContext SessionContext { get; set; }
        [Inject]
        private Navigation Navigation { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The access result alone picks the destination. Either way, this page itself renders
            // nothing but the spinner.
            var isValidated = await ApplicationProvider.VerifyApplicationAccess(ApplicationId, CancellationToken.None);
            if (isValidated)
            {
                // registeret user vaildated app is open here and move to our general page.
                Navigation.OpenApplication(ApplicationId, startSection: ApplicationStartSection.General);
            }
            else
            {
                Navigation.OpenAccessError();
            }

            await base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LoadingSpinner>(0);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The optional section segment must parse as an int; without it StartSection is null until
    /// OnInitializedAsync defaults it.
    /// </summary>
    [Route("/validate-from-portal/new/{startSection:int}")]
    [Route("/validate-from-portal/new")]
    public class ValidateFromPortalNew : ComponentBase
    {
        [Parameter]
        public int? StartSection { get; set; }
        [Inject]
        private LoanApplicationProvider ApplicationProvider { get; set; }
        [Inject]
        private SessionContext SessionContext { get; set; }
        [Inject]
        private Navigation Navigation { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var applicationId = await OpenNewApplication();
            // Both routes lead here. A missing section defaults to 1, and the cast assumes the
            // number maps to an ApplicationStartSection value.
            StartSection ??= 1;
            Navigation.OpenApplication(applicationId, (ApplicationStartSection)StartSection);

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Creation is tried first. If it throws for any reason, the existing application id is
        /// fetched and returned in place of a new one. When that id is null, the bare throw
        /// rethrows the creation exception with its original stack trace.
        /// </summary>
        private async Task<Guid> OpenNewApplication()
        {
            try
            {
                // Attempt to create a new application.
                return await ApplicationProvider.NewReturningApplication(CancellationToken.None);
            }
            catch (Exception ex)
            {
                var applicationId = await GetExistingApplication();
                if (applicationId == null) throw;

                return applicationId.Value;
            }
        }

        /// <summary>
        /// Passes the provider's nullable id through unchanged; OpenNewApplication treats null as
        /// the cue to rethrow.
        /// </summary>
        private async Task<Guid?> GetExistingApplication()
        {
            return await ApplicationProvider.GetExistingApplicationId(CancellationToken.None);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only a spinner is rendered, because initialization ends by navigating to the
            // application.
            builder.OpenComponent<LoadingSpinner>(0);
            builder.CloseComponent();
        }
    }
}
