using System;
using System.Threading.Tasks;
using Flurl;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Zenlaria.App.Components;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.Api.Enumeration.LoanApplication;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Shared.Api.Models;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages
{
    [Route("/loan-application/{ApplicationId:guid}/complete")]
    public partial class CompleteApplication
    {


        [Parameter] public Guid ApplicationId { get; set; }

        [Inject] private LoanApplicationProvider ApplicationProvider { get; set; }
        [Inject] private IdentityVerifyProvider IdentityVerifyProvider { get; set; }

        [Inject] private SessionContext SessionContext { get; set; }
        [Inject] private IHandoffProvider HandoffProvider { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IStringLocalizer<MiscStrings> MiscStrings { get; set; }

        [Inject] private SystemProvider SystemProvider { get; set; }

        [Inject] private LoanApplicationService LoanApplicationService { get; set; }
        [Inject] private IProfileService ProfileService { get; set; }

        private string errorLink = string.Empty;
        private string noOffersPageLink = string.Empty;
        private string declineLink = string.Empty;

        protected override async Task OnInitializedAsync()
        {
            var customerPortalUrl = await ProfileService.GetCustomerPortalProductUrl();
            if (string.IsNullOrEmpty(customerPortalUrl))
            {
                throw new Exception("No customer portal url was found");
            }

            // New offers page
            var useNewOffers = await SystemProvider.GetFeatureFlag(Zenlaria.Lms.Api.Enumeration.SystemFlag.ApplicationOffers);
            if (useNewOffers)
            {
                errorLink = $"/loan-application/{ApplicationId}/error";
                noOffersPageLink = $"/loan-application/{ApplicationId}/decline";
                declineLink = $"/loan-application/{ApplicationId}/decline";
            }
            else
            {
                errorLink = customerPortalUrl + "/error";
                noOffersPageLink = $"{customerPortalUrl}/loan-application/{ApplicationId}/decline";
                declineLink = $"{customerPortalUrl}/loan-application/{ApplicationId}/decline";
            }

            await base.OnInitializedAsync();
            string destination;
            var result = IdentityVerificationResult.Approve;

            var appStatus = await LoanApplicationService.GetApplicationStatus(ApplicationId);

            if (appStatus == ApplicationStatus.Complete)
            {
                if (useNewOffers)
                {
                    NavigationManager.NavigateTo($"loan-application/{ApplicationId}/offers", true);
                }
                else
                {
                    var customerPortalAppUrl = new Uri(await ProfileService.GetCustomerPortalProductUrl());
                    destination = $"loan-application/{ApplicationId}/offers";

                    var requestComplete = await HandoffProvider.CreateHandOff(customerPortalAppUrl.Authority, destination);
                    NavigationManager.NavigateTo(requestComplete.HandoffUrl, false, false);
                }
                return;
            }
            // sync all the app data to lms, the appinfo is 
            // required for the account aggregation
            await ApplicationProvider.Sync(ApplicationId, CancellationToken.None);

            // Verify the customer identity pass or block actions based on the response
           
                result = await IdentityVerifyProvider.VerifyPotentialFraud(ApplicationId, CancellationToken.None);
            
            if (result == IdentityVerificationResult.Approve)
            {
                ApplicationInitialSubmitResponseModel applicationInitialSubmitReponse;
                applicationInitialSubmitReponse = await this.ApplicationProvider.InitialSubmit(ApplicationId, CancellationToken.None);
                if (applicationInitialSubmitReponse.IsError)
                {
                    NavigationManager.NavigateTo(errorLink, false, false);
                }
                else if (!applicationInitialSubmitReponse.IsApproved)
                {
                    // New offers page
                    if (useNewOffers)
                    {
                        await this.ApplicationProvider.SendDecisionEmail(ApplicationId, CancellationToken.None);

                        NavigationManager.NavigateTo(declineLink, false, false);
                    }
                    else
                    {
                        await this.ApplicationProvider.SendDecisionEmail(ApplicationId, CancellationToken.None);
                        destination = $"loan-application/{ApplicationId}/decline";
                        var customerPortalAppUrl = new Uri(customerPortalUrl);
                        var requestDecline = await HandoffProvider.CreateHandOff(customerPortalAppUrl.Authority, destination);
                        NavigationManager.NavigateTo(requestDecline.HandoffUrl, false, false);
                    }

                }
                else
                {
                    // update the database to reflect we have resumed the identity verification
                    await IdentityVerifyProvider.UpdateCustomerWorkflow(ApplicationId, CancellationToken.None);
                    destination = $"loan-application/{ApplicationId}/offers";
                    // New offers page
                    if (useNewOffers)
                    {
                        NavigationManager.NavigateTo(destination, false, false);
                    }
                    else
                    {
                        var customerPortalAppUrl = new Uri(customerPortalUrl);
                        var requestResume = await HandoffProvider.CreateHandOff(customerPortalAppUrl.Authority, destination);
                        NavigationManager.NavigateTo(requestResume.HandoffUrl, false, false);
                    }

                }

            }
            else if (result == IdentityVerificationResult.Decline)
            {
                NavigationManager.NavigateTo(noOffersPageLink, false, false);
            }
            else
            {
                NavigationManager.NavigateTo(errorLink, false, false);
            }
        }
    }
}
