using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages
{
    [Microsoft.AspNetCore.Components.Route("/loan-application/{AppId:guid}/decline")]
    public partial class Decline
    {
        private bool isLoading = true;
        private FileContentResult file;

        [Parameter] public Guid AppId { get; set; }

        [Inject] private LoanApplicationProvider LoanApplicationProvider { get; set; }
        [Inject] private IStringLocalizer<OffersStrings> OffersStrings { get; set; }

        [Inject] private IJSRuntime JS { get; set; }

        [Inject] private SessionContext SessionContext { get; set; }
        [Inject] private IHandoffProvider HandoffProvider { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] private IProfileService ProfileService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
               file = await this.LoanApplicationProvider.GetDecisionDocument(this.AppId, CancellationToken.None);
            }
            catch (Exception)
            {
                file = null;
            }           

            isLoading = false;

            await base.OnInitializedAsync();
        }

        private async Task DownloadDocument()
        {
            if (file != null)
            {
                await this.JS.InvokeVoidAsync("openFileFromByteArrayInNewTab", file.FileContents);
            }
        }

        private async Task GoHome()
        {
            var customerPortalAppUrl = new Uri(await ProfileService.GetCustomerPortalProductUrl());
            var destination = $"/home";

            var request = await HandoffProvider.CreateHandOff(customerPortalAppUrl.Authority, destination);
            NavigationManager.NavigateTo(request.HandoffUrl, false, false);
        }
    }
}
