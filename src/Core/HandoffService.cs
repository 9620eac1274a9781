/*
 * Turns a handoff token into a logged-in session and then sends the user on. Handoff asks the
 * provider to resolve the token, honouring the cancellation token. It then either redirects to a
 * failure page or completes the login on the shared session context before navigating to the page
 * named by the result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.App.Components.Models;
using Zenlaria.App.Components.Providers;

using NavigationManager = Microsoft.AspNetCore.Components.NavigationManager;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core
{
    public class HandoffService
    {
        private readonly SessionContext sessionContext;
        private readonly IHandoffProvider handoffProvider;
        private readonly NavigationManager navigationManager;

        /// <summary>
        /// Null dependencies are rejected here, so Handoff can use the fields without checks.
        /// </summary>
        public HandoffService(SessionContext sessionContext, IHandoffProvider handoffProvider, NavigationManager navigationManager)
        {
            this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            this.handoffProvider = handoffProvider ?? throw new ArgumentNullException(nameof(handoffProvider));
            this.navigationManager = navigationManager ?? throw new ArgumentNullException(nameof(navigationManager));
        }

        public async Task Handoff(string token, CancellationToken cancellation)
        {
            Console.WriteLine("getting handoff");

            var handoffModel = await this.handoffProvider.GetHandoff(token, cancellation);

            // A null result means the token was not resolved, so the session stays untouched and
            // the method stops after redirecting.
            if (handoffModel == null)
            {
                navigationManager.NavigateTo("/errors/handoff_failed");
                return;
            }

            // Awaited before navigating, so the target page already sees the completed login.
            await this.sessionContext.CompleteLogin(handoffModel.Username, handoffModel.Token, handoffModel.UserKind);

            this.navigationManager.NavigateTo(handoffModel.TargetRelativePage);
        }
    }
}
