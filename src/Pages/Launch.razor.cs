using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages
{
    [Route("/launch/{ApplicationId:guid}")]
    public partial class Launch
    {
        [Parameter] public Guid ApplicationId { get; set; }

        [Inject] private LoanApplicationProvider ApplicationProvider{ get; set; }

        [Inject] private SessionContext SessionContext { get; set; }

        [Inject] private Navigation Navigation { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var launchActions = await ApplicationProvider.GetLaunchActions(ApplicationId, CancellationToken.None);
            switch (launchActions.Type)
            {
                case LaunchActionType.PreQualification:
                    Navigation.PreQualApplication(ApplicationId);
                    break;
                case LaunchActionType.Continue:
                    Navigation.OpenApplication(ApplicationId, ApplicationStartSection.General);
                    break;
                case LaunchActionType.Login:
                    Navigation.OpenCustomerExistsGeneralPrompt(ApplicationId, string.Empty);
                    break;
                case LaunchActionType.Logout:
                    await SessionContext.ClearLogin();
                    Navigation.OpenCustomerExistsGeneralPrompt(ApplicationId, string.Empty);
                    break;
                default:
                    Navigation.OpenAccessError();
                    break;
            }
            
            await base.OnInitializedAsync();
        }
    }
}
