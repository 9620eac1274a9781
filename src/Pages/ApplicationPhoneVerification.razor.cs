using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages
{
    [Route("/loan-application/{ApplicationId:guid}/phone-verify/{PhoneNumber}/{startSection:int}")]
    public partial class ApplicationPhoneVerification
    {
        private string confirmationMessage = String.Empty;

        private string verificationCode;

        [Inject]private PhoneVerificationService PhoneVerificationService { get; set; }
        [Inject]private SessionContext SessionContext { get; set; }
        [Inject]private Navigation Navigation { get; set; }
        [Inject]private IStringLocalizer<MiscStrings> MiscStrings { get; set; }

        [Parameter] public Guid ApplicationId { get; set; }
        [Parameter] public string PhoneNumber { get; set; }
        [Parameter] public int? StartSection { get; set; }

        private async Task Resend()
        {
            var result = await PhoneVerificationService.BeginVerification(ApplicationId, PhoneNumber);
            if (!result.NeedsConfirmation)
            {
                confirmationMessage = MiscStrings["already_verified"];
            }
            else
            {
                confirmationMessage = string.Empty;
            }
        }

        private async Task Confirm()
        {
            var response = await PhoneVerificationService.Confirm(ApplicationId, PhoneNumber, verificationCode);

            Console.WriteLine("ApplicationPhoneVerification.Confirm : Confirming, back to section ==> " + Convert.ToString((ApplicationStartSection) this.StartSection.Value));
            if (response.IsConfirmed)
            {
                confirmationMessage = string.Empty;
                Navigation.OpenApplication(ApplicationId, (ApplicationStartSection)StartSection.Value);
            }
            else
            {
                confirmationMessage = MiscStrings["code_not_valid", verificationCode, PhoneNumber];
            }

        }

        private async System.Threading.Tasks.Task VerificationCodeChanged(ChangeEventArgs args)
        {
            verificationCode = args.Value.ToString().Trim();
        }
        
        private void Cancel()
        {
            
            Console.WriteLine("ApplicationPhoneVerification.Cancel : Cancelling, back to section ==> " + Convert.ToString((ApplicationStartSection) this.StartSection.Value));
            Navigation.OpenApplication(ApplicationId, (ApplicationStartSection)StartSection.Value);
        }
    }
}
