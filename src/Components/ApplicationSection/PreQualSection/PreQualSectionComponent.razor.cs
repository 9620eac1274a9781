/*
 * Drives the pre-qualification step of a loan application. It binds to either the main or the
 * co-borrower section data, shapes the phone mask and loan amount, and tracks whether the entered
 * primary phone was verified in this session. Verification runs through PhoneVerificationService.
 * Finishing at once revalidates the phone field in place; otherwise the application is saved and
 * the user goes to a verification page. Once this section's update is reported, a
 * customer-existence check either shows a prompt page or saves, registers, runs template scripts
 * and stores consents.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection;

public partial class PreQualSectionComponent : ComponentBase
{
    #region Properties
    [Parameter]
    public Model.LoanApplication? Application { get; set; }

    [CascadingParameter]
    private SectionNavigationContext NavigationContext { get; set; }

    [Inject]
    private Zenlaria.Lms.App.LoanApplication.UI.Core.Navigation Navigation { get; set; }

    [Inject]
    private LoanApplicationService LoanApplicationService { get; set; }

    [Inject]
    private PhoneVerificationService PhoneVerificationService { get; set; }

    [Inject]
    private TemplateScriptsHelper TemplateScriptsHelper { get; set; }

    [Inject]
    private FluentValidationContext<PreQualSectionData> ValidationContext { get; set; }

    [Inject]
    private IStringLocalizer<PreQualSectionStrings> PreQualSectionStrings { get; set; }
    #endregion Properties

    #region Fields
    /// <summary>
    /// Number confirmed as verified in this session; null until BeginTextVerification succeeds
    /// without confirmation, and reset to null when the entered number no longer matches it.
    /// </summary>
    private string verifiedPhone;

    private bool isBusy = false;
    #endregion Fields

    #region Computed Properties
    /// <summary>
    /// Exact string comparison, so any edit to the entered number, formatting included, makes this
    /// false.
    /// </summary>
    private bool IsVerified => verifiedPhone == Data.PrimaryPhoneNumber;

    private PreQualSectionConfiguration Configuration
        => Application.PreQualificationSection.Configuration;

    private PreQualSectionData Data
    {
        get
        {
            // With exactly one borrower the main section is used; any other count, zero included,
            // reads the co-borrower application's section, which must then be non-null.
            if (Application.NumberOfBorrowers == 1)
            {
                return Application.PreQualificationSection.Data;
            }
            else
            {
                return Application.CoborrowerApplication.PreQualificationSection.Data;
            }
        }
    }

    private string MaskPattern
    {
        get
        {
            // A null UseUsaPhoneFormat counts as false and selects the free-form mask.
            if (!Configuration.UseUsaPhoneFormat.GetValueOrDefault())
            {
                return "************************";
            }
            else
            {
                return "(000) 000-0000";
            }
        }
    }

    /// <summary>
    /// Verification applies only when a number is entered, a phone type is chosen and the
    /// configuration demands it for that type.
    /// </summary>
    private bool PhoneVerificationRequired
        => !string.IsNullOrWhiteSpace(Data.PrimaryPhoneNumber)
            && Data.PrimaryPhoneTypeId.HasValue
            && Configuration.MustVerifyPhone(Data.PrimaryPhoneTypeId.Value);

    private bool IsSSNReadOnly => Data.IsSSNReadOnly;
    #endregion Computed Properties

    #region Lifecycle and overrides
    protected override async Task OnInitializedAsync()
    {
        Console.WriteLine($"PrequalificationSectionComponent.razor.OnInitializedAsync :    First Name => {Data.FirstName}");
        Console.WriteLine($"PrequalificationSectionComponent.razor.OnInitializedAsync :    Last  Name => {Data.LastName}");
        Console.WriteLine($"PrequalificationSectionComponent.razor.OnInitializedAsync : Email Address => {Data.EmailAddress}");
        Console.WriteLine();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Re-renders whenever the parent supplies parameters, so changes to the shared application
        // object show up.
        StateHasChanged();
    }
    #endregion Lifecycle and Overrides

    #region event handlers
    private async void RequiredAmountValueChaned(decimal amount)
    {
        // The amount argument is not read; the bound value is rounded through a two-decimal format
        // string, e.g. 1234.567 becomes "1,234.57" and parses back as 1234.57 in the same culture.
        if (Data.RequiredLoanAmount.HasValue)
        {
            if (decimal.TryParse(Data.RequiredLoanAmount.ToString(), out decimal correctDecimal))
            {
                Data.RequiredLoanAmount = Convert.ToDecimal(correctDecimal.ToString("N2"));
                StateHasChanged();
            }
        }
    }

    private async Task OnAfterApplicationUpdate(ApplicationSectionDetails applicationSectionDetails)
    {
        // Only pre-qualification updates are handled here; other section types return untouched.
        if (applicationSectionDetails.ApplicationSectionType != ApplicationSectionType.PreQualification)
        {
            return;
        }

        CustomerExistActionDetails existsAction = await LoanApplicationService.CheckCustomerExists(Application.ApplicationId, CancellationToken.None);
        // A prompt page replaces the move on to General.
        applicationSectionDetails.CancelNavigation = existsAction.Action != CustomerExistsAction.Continue;
        // Each prompt case opens its page and returns without saving; any other action falls to
        // default.
        switch (existsAction.Action)
        {
            case CustomerExistsAction.PromptLogin:
                Navigation.OpenCustomerExistsLoginPrompt(Application.ApplicationId, Data.FirstName, existsAction.OverrideLoginURL);
                return;
            case CustomerExistsAction.PromptRegister:
                Navigation.OpenCustomerExistsRegisterPrompt(Application.ApplicationId, Data.FirstName);
                return;
            case CustomerExistsAction.PromptHelp:
                Navigation.OpenCustomerExistsGeneralPrompt(Application.ApplicationId, Data.FirstName);
                return;
            default:
                // Order here: save the application, register only when the mobile profile is
                // incomplete, turn off user creation, run template scripts, then save consents for
                // the borrower count.
                await LoanApplicationService.UpdateV2(Application, CancellationToken.None);

                if (!existsAction.IsMobileProfileComplete)
                {
                    await LoanApplicationService.Register(Application, CancellationToken.None);
                }

                Configuration.AllowUserCreation = false;
                await TemplateScriptsHelper.RunScripts(
                    NavigationContext.IsOnLastSection,
                    Application.ApplicationId,
                    NavigationContext.GetSectionIndex(ApplicationSectionType.PreQualification),
                    NavigationContext.Application
                );
                await LoanApplicationService.SaveSelectedConsents(Application, ApplicationSectionType.PreQualification, (uint)Application.NumberOfBorrowers, CancellationToken.None);

                break;
        }
    }

    private async Task OnPhoneNumberBlur(FocusEventArgs args)
    {
        // The phone field is revalidated only when the session check actually changed the verified
        // flag, not on every blur.
        var oldIsVerified = Data.IsPhoneNumberVerified;
        await HandlePhoneVerifiedInSession();
        if (oldIsVerified != Data.IsPhoneNumberVerified)
        {
            var phoneFieldIdentifier = FieldIdentifier.Create(() => Data.PrimaryPhoneNumber);
            await ValidationContext.ValidateField(phoneFieldIdentifier);
        }
    }

    private async Task HandlePhoneVerifiedInSession()
    {
        if (!PhoneVerificationRequired)
        {
            return;
        }

        // When nothing was verified in this session the stored flag is left as loaded; only a
        // number that differs from the verified one clears both.
        if (verifiedPhone != null)
        {
            if (verifiedPhone == Data.PrimaryPhoneNumber)
            {
                return;
            }
            verifiedPhone = null;
            Data.IsPhoneNumberVerified = false;
        }
    }

    private async Task BeginTextVerification()
    {
        Console.WriteLine($"PreQualSectionComponent.BeginTextVerification");

        // Cleared before calling the service so a pending or failed verification leaves the number
        // unverified.
        Data.IsPhoneNumberVerified = false;
        var verificationResult = await PhoneVerificationService.BeginVerification(
            Application.ApplicationId,
            Data.PrimaryPhoneNumber
        );

        // Success without a confirmation step marks the number verified at once and records it for
        // the session; a needed confirmation or an error takes the else branch.
        if (!verificationResult.NeedsConfirmation && !verificationResult.HasError)
        {
            Console.WriteLine($"PreQualSectionComponent.BeginTextVerification : Needs confirmation");

            Data.IsPhoneNumberVerified = true;
            verifiedPhone = Data.PrimaryPhoneNumber;
            var phoneFieldIdentifier = FieldIdentifier.Create(() => Data.PrimaryPhoneNumber);
            await ValidationContext.ValidateField(phoneFieldIdentifier);
            StateHasChanged();
        }
        else
        {
            // The application is saved before leaving so entered data survives the trip to the
            // verification page, which returns to PreQualification.
            await LoanApplicationService.UpdateV2(Application, CancellationToken.None);

            Console.WriteLine($"PreQualSectionComponent.BeginTextVerification : Start Section {ApplicationStartSection.PreQualification}");
            Navigation.OpenPhoneVerification(Application.ApplicationId, Data.PrimaryPhoneNumber, ApplicationStartSection.PreQualification);
        }
    }

    /// <summary>
    /// Runs the session phone check each time this section is entered, so a number changed
    /// elsewhere loses its verified flag.
    /// </summary>
    private async Task OnSectionEntered(ApplicationSectionType sectionType)
    {
        if (sectionType != ApplicationSectionType.PreQualification)
        {
            return;
        }

        await HandlePhoneVerifiedInSession();
    }

    private void BusyChanged(bool newBusy)
    {
        // Only stores the flag; no re-render is requested here.
        this.isBusy = newBusy;
    }
    #endregion event handlers
}
