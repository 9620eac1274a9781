/*
 * Renders one step of a multi-section loan application and drives what happens when that step is
 * submitted. Each instance reads the SectionNavigationContext cascaded from above. When its
 * SectionType is the current section, it renders a heading and an EditForm with the validator, the
 * caller's content and the navigation buttons; otherwise it renders only an inactive heading.
 * Submitting validates the section and applies a vehicle-securing rule. It then either saves and
 * advances, or, on the last section, submits the full application or the pre-qualification,
 * sending dealers through an optional text-message step. The component subscribes to section
 * changes on initialization, unsubscribes in Dispose, and reports its busy state upward through
 * IsBusyChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
namespace Zenlaria.Lms.App.LoanApplication.UI.Components;

public class SectionEditForm<TSectionData, TSectionConfiguration> : ComponentBase, IDisposable
{
    /// <summary>
    /// Set while a submit is running; together with IsDisabled it disables every navigation button
    /// through NavigationIsDisabled.
    /// </summary>
    private bool isBusy;
    /// <summary>
    /// Status line shown above the buttons, with messageClass as its extra CSS class; OnSubmit
    /// clears it on each attempt and sets both when the vehicle rule fails.
    /// </summary>
    private string message;
    private string messageClass;
    /// <summary>
    /// Backs the ValidationContext parameter and is also the instance handed to FluentValidator and
    /// used by Validate and OnSubmit.
    /// </summary>
    private FluentValidationContext<TSectionData> validationContext;

    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public bool ShowButtons { get; set; } = true;

    [Parameter]
    public bool IsDisabled { get; set; }

    [Parameter]
    public TSectionData SectionData { get; set; }

    [Parameter]
    public string SectionTitle { get; set; }

    [Parameter]
    public ApplicationSectionType SectionType { get; set; }

    [Parameter]
    public TSectionConfiguration SectionConfiguration { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public EventCallback<ApplicationSectionDetails> AfterApplicationUpdate { get; set; }

    [Parameter]
    public EventCallback<ApplicationSectionType> OnEnterSection { get; set; }

    [Parameter]
    public EventCallback<bool> IsBusyChanged { get; set; }

    /// <summary>
    /// Optional: when the parent passes none, OnParametersSet resolves one from the service
    /// provider, so the getter can return null before the first parameter set.
    /// </summary>
    [Parameter]
    public FluentValidationContext<TSectionData> ValidationContext
    {
        get => this.validationContext;

        set => this.validationContext = value;
    }

    /// <summary>
    /// Shared by every section form; all members below read it without a null check, so the
    /// component must sit inside a cascade that provides it.
    /// </summary>
    [CascadingParameter]
    private SectionNavigationContext NavigationContext { get; set; }

    [Inject]
    private AppJavascript AppJavascript { get; set; }

    [Inject]
    private LoanApplicationService LoanApplicationService { get; set; }

    [Inject]
    private Navigation Navigation { get; set; }

    [Inject]
    public IStringLocalizer<MiscStrings> MiscStrings { get; set; }

    [Inject]
    private IServiceProvider ServiceProvider { get; set; }

    [Inject]
    private LoanApplicationProvider LoanApplicationProvider { get; set; }
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    [Inject]
    private SessionContext SessionContext { get; set; }    

    /// <summary>
    /// Back is hidden only on the first section; Continue and Submit are exact complements, so each
    /// section shows exactly one of them.
    /// </summary>
    private bool IsPreviousAvailable => !NavigationContext!.IsOnFirstSection;

    private bool IsNextAvailable => !NavigationContext!.IsOnLastSection;

    private bool IsSubmitAvailable => NavigationContext!.IsOnLastSection;

    private bool NavigationIsDisabled => isBusy || IsDisabled;

    private string AddApplicantLabel => MiscStrings["Add Applicant"];

    private string AddIncomeLabel => MiscStrings["Add Income Source"];

    private string ContinueLabel => MiscStrings["Continue"];

    private string BackLabel => MiscStrings["Back"];

    private string SubmitLabel => MiscStrings["Submit"];

    /// <summary>
    /// Removes the handler so the longer-lived navigation context stops calling into this component
    /// after it is disposed.
    /// </summary>
    public void Dispose()
    {
        this.NavigationContext.CurrentSectionChanged -= this.OnCurrentSectionChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        // Pairs with the removal in Dispose; every instance listens, and OnCurrentSectionChanged
        // filters for changes that touch its own section.
        this.NavigationContext.CurrentSectionChanged += this.OnCurrentSectionChanged;
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // A context already supplied by the parent, or resolved on an earlier pass, is kept.
        if (this.validationContext == null)
        {
            this.validationContext = this.ServiceProvider.GetRequiredService<FluentValidationContext<TSectionData>>();
        }

        if (this.SectionConfiguration != null)
        {
            // Repeats on every parameter update and stores the configuration under the key
            // "SectionConfiguration", so validators that read that key can use it.
            this.validationContext.AddData(nameof(this.SectionConfiguration), this.SectionConfiguration);
        }
    }

    /// <summary>
    /// Returns true when no application exists yet; otherwise returns true only if the store lookup
    /// yields a location.
    /// </summary>
    public async Task<bool> IsBelongingToStore()
    {
        var result = true;

        var applicationId = await LoanApplicationProvider.GetExistingApplicationId(CancellationToken.None);
        if (applicationId != null)
        {            
            // A null lookup result, a null location and a location of 0 all count as no store.
            var storeLocation =  (await LoanApplicationProvider.ResolveStore(applicationId.Value, 0, CancellationToken.None))?.ResolvedStoreLocation;
            if(storeLocation == null || storeLocation == 0 ) 
                result = false;            
            else 
                result = true;            
        }
        
        return result;

    }

    /// <summary>
    /// Runs the same validator as OnSubmit, but without saving or navigating, and returns the data
    /// as an untyped model next to the result.
    /// </summary>
    public async Task<(bool IsValid, object Model)> Validate()
    {
        var isValid = await this.validationContext.Validate(this.SectionData);
        return (isValid, this.SectionData);
    }

    /// <summary>
    /// Handler for EditForm's OnSubmit, reached through the Continue and Submit buttons, which are
    /// both of type submit. The busy flag brackets the whole run, so the buttons stay disabled
    /// until saving and navigation finish.
    /// </summary>
    public async void OnSubmit()
    {
        this.message = null;
        await this.ChangeBusy(true);
        try
        {
            // Annoying null handling
            var selectedConsentDocumentIdsProperty = this.SectionData.GetType().GetProperty("SelectedConsentDocumentIds");
            // Applies only to data types that have this property; a null value becomes an empty
            // array before validation runs.
            if (selectedConsentDocumentIdsProperty != null && (uint[])(selectedConsentDocumentIdsProperty.GetValue(this.SectionData)) == null)
            {
                selectedConsentDocumentIdsProperty.SetValue(this.SectionData, new uint[] { });
            }

            // SecureLoanWithVehicle
            var isValid = await this.validationContext.Validate(this.SectionData);

            // The vehicle rule applies only to section data that has a SecureLoanWithVehicle
            // property.
            if (this.SectionData.GetType().GetProperty("SecureLoanWithVehicle") != null)
            {
                if (this.NavigationContext.Application.VehiclePropertySection.Configuration.SecureLoanIsRequired
                    && this.NavigationContext.Application.VehiclePropertySection.Configuration.SecureLoanValue == true)
                {
                    // Replaces the validator's result: the section passes exactly when at least
                    // one vehicle entry has SecureLoanWithVehicle set to true.
                    isValid = this.NavigationContext.Application.VehiclePropertySectionData.Any(x => x.SecureLoanWithVehicle == true);

                    if (!isValid)
                    {
                        this.message = this.MiscStrings["Securing_loan_with_vehicle_is_required"];
                        this.messageClass = "text-danger";
                    }
                    else
                    {
                        this.message = string.Empty;
                    }
                }
                else
                {
                    // When securing is not demanded, the section counts as valid here whatever the
                    // validator returned.
                    isValid = true;
                    this.message = string.Empty;
                }
            }

            if (isValid)
            {
                // Only the last section submits; every earlier section saves and advances through
                // MoveNext.
                if (this.NavigationContext.IsOnLastSection)
                {
                    // Pre-qualification is submitted when this is the pre-qualification section,
                    // or when this is the link section and a pre-qualification section exists in
                    // the flow.
                    if(SectionType == ApplicationSectionType.PreQualification 
                                || (NavigationContext.IsAvailable(ApplicationSectionType.PreQualification) && SectionType == ApplicationSectionType.LoanApplicationLink)
                                 ) {
                        
                        await SubmitPreQualification();                        
                        return;
                    }
                    else
                    {
                        // *** check if belonging to store ***
                        if(!(await IsBelongingToStore()))
                        {
                            // When the application has no store, it is withdrawn before the user
                            // is sent to the no-products page, and nothing is submitted.
                            await LoanApplicationProvider.WithdrawApplication(this.NavigationContext.Application.ApplicationId, CancellationToken.None);
                            await Task.Run(() => NavigationManager.NavigateTo("/errors/no_products_available", false, false));
                            return;
                        }
                        
                        await this.Submit(); 

                        return;
                    }
                    
                }

                await this.MoveNext();
                return;
            }

            // Reached only when validation failed. For an Id of "income", the selector is "#income
            // .is-invalid", which scrolls to the first invalid field inside this form.
            await this.AppJavascript.ScrollTo("#" + this.Id + " .is-invalid");
        }
        finally
        {
            // Runs even when a step throws, so the buttons are re-enabled and the parent is told
            // the form is no longer busy.
            await this.ChangeBusy(false);
        }
    }

    /// <summary>
    /// Updates the local flag before notifying the parent, so a re-render triggered by the callback
    /// already sees the new value.
    /// </summary>
    private async Task ChangeBusy(bool newValue)
    {
        this.isBusy = newValue;
        await this.IsBusyChanged.InvokeAsync(newValue);
    }

    /// <summary>
    /// Saves the whole application, lets the parent react through AfterApplicationUpdate, saves
    /// consents for the current section, and then advances.
    /// </summary>
    private async Task MoveNext()
    {
        await this.LoanApplicationService.UpdateV2(
            this.NavigationContext.Application,
            CancellationToken.None,
            this.NavigationContext.Application.NumberOfBorrowers);
        // Passed by reference to the callback, so a handler can set CancelNavigation to keep the
        // user on this section.
        var sectionDetails = new ApplicationSectionDetails { ApplicationSectionType = this.NavigationContext.CurrentSection };
        await this.AfterApplicationUpdate.InvokeAsync(sectionDetails);

        await this.LoanApplicationService.SaveSelectedConsents(
            this.NavigationContext.Application,
            this.NavigationContext.CurrentSection,
            (uint)this.NavigationContext.Application.NumberOfBorrowers,
            CancellationToken.None);

        // Consents are saved before this check, so they persist even when a handler cancels the
        // move.
        if (!sectionDetails.CancelNavigation)
        {
            this.NavigationContext.MoveNext();
        }
    }

    /// <summary>
    /// Final submit of the full application. Unlike MoveNext, it passes 1 rather than the current
    /// borrower count to UpdateV2 and does not check CancelNavigation.
    /// </summary>
    private async Task Submit()
    {
        await this.LoanApplicationService.UpdateV2(
            this.NavigationContext.Application,
            CancellationToken.None,
            1);

        var sectionDetails = new ApplicationSectionDetails { ApplicationSectionType = this.NavigationContext.CurrentSection, CancelNavigation = false };
        await this.AfterApplicationUpdate.InvokeAsync(sectionDetails);

        await this.LoanApplicationService.SaveSelectedConsents(
            this.NavigationContext.Application,
            this.NavigationContext.CurrentSection,
            (uint)this.NavigationContext.Application.NumberOfBorrowers,
            CancellationToken.None);

        // Identify if we should attempt to send the loan app link text message
        bool? sendLoanAppLink = this.NavigationContext.Application.LoanApplicationLinkSection.Data.LoanApplicationLink;

        // Dealers may have a link texted and get routed by MaySendTextMessageAndDecideNavigation;
        // all other users go straight to the completion page.
        if(this.SessionContext.UserKind == UserKind.Dealer)
        {
            await MaySendTextMessageAndDecideNavigation(sendLoanAppLink, sectionDetails.ApplicationSectionType);
            return;
        }
        this.Navigation.OpenApplicationComplete(this.NavigationContext.Application.ApplicationId);
    }

    /// <summary>
    /// Marks pre-qualification as submitted, saves the application, triggers the initial
    /// pre-qualification submit, and then routes the user. Consents are not saved on this path.
    /// </summary>
    private async Task SubmitPreQualification()
    {
        // Set before UpdateV2 so that the saved application carries the submitted flag.
        this.NavigationContext.Application.PreQualificationSection.Data.HasBeenSubmitted = true;
        await this.LoanApplicationService.UpdateV2(
            this.NavigationContext.Application,
            CancellationToken.None,
            1);
        await LoanApplicationService.PreQualInitialSubmit(this.NavigationContext.Application.ApplicationId, CancellationToken.None);

        Console.WriteLine("{* SectionEditForm.SubmitPreQualification *} PreQual has been submitted");

        var sectionDetails = new ApplicationSectionDetails { ApplicationSectionType = this.NavigationContext.CurrentSection, CancelNavigation = false };

        Console.WriteLine("{* SectionEditForm.SubmitPreQualification *} Before After Application");

        await this.AfterApplicationUpdate.InvokeAsync(sectionDetails);
        // Unlike Submit, this path stops here when a handler cancels navigation, so no text is
        // sent and no page change happens.
        if (sectionDetails.CancelNavigation)
        {
            return;
        }

        // Identify if we should attempt to send the loan app link text message
        bool? sendLoanAppLink = this.NavigationContext.Application.LoanApplicationLinkSection.Data.LoanApplicationLink;

        if(this.SessionContext.UserKind == UserKind.Dealer)
        {
            await MaySendTextMessageAndDecideNavigation(sendLoanAppLink, sectionDetails.ApplicationSectionType);
            return;
        }
        // Non-dealers reopen the same application at the General section, with the final argument
        // set to true.
        this.Navigation.OpenApplication(this.NavigationContext.Application.ApplicationId, ApplicationStartSection.General, true);

    }

    /// <summary>
    /// Saves the application and consents under the current borrower count, then adds a borrower
    /// and restarts the flow at General for that borrower.
    /// </summary>
    private async Task OnAddApplicantClicked()
    {
        await this.LoanApplicationService.UpdateV2(
            this.NavigationContext.Application,
            CancellationToken.None,
            this.NavigationContext.Application.NumberOfBorrowers);
        var sectionDetails = new ApplicationSectionDetails { ApplicationSectionType = this.NavigationContext.CurrentSection, CancelNavigation = false };
        await this.AfterApplicationUpdate.InvokeAsync(sectionDetails);

        await this.LoanApplicationService.SaveSelectedConsents(
            this.NavigationContext.Application,
            this.NavigationContext.CurrentSection,
            (uint)this.NavigationContext.Application.NumberOfBorrowers,
            CancellationToken.None);

        // For example, a count of 1 becomes 2, which also hides the Add Applicant button on later
        // renders because it requires exactly one borrower.
        this.NavigationContext.Application.NumberOfBorrowers++;
        this.NavigationContext.MoveTo(ApplicationSectionType.General);
    }

    /// <summary>
    /// MovePrevious runs synchronously and nothing is saved. The flag is not reported through
    /// IsBusyChanged, unlike in ChangeBusy.
    /// </summary>
    private async Task OnPreviousClicked()
    {
        this.isBusy = true;
        try
        {
            this.NavigationContext.MovePrevious();
        }
        finally
        {
            this.isBusy = false;
        }
    }

    /// <summary>
    /// Reacts only when this instance's section is the one being left or entered, which re-renders
    /// it between full form and collapsed heading.
    /// </summary>
    private void OnCurrentSectionChanged(object sender, SectionNavigationChangedEventArgs ev)
    {
        if (ev.OldSelectionType == this.SectionType || ev.NewSectionType == this.SectionType)
        {
            // A move from General back to pre-qualification reopens the application at General
            // instead of showing pre-qualification.
            if(ev.OldSelectionType == ApplicationSectionType.General && ev.NewSectionType == ApplicationSectionType.PreQualification){
                this.Navigation.OpenApplication(this.NavigationContext.Application.ApplicationId, ApplicationStartSection.General, true);
                return;
            }

            this.StateHasChanged();

            // Fired without awaiting, since the event handler is synchronous.
            this.OnEnterSection.InvokeAsync(ev.NewSectionType);
        }
    }

    /// <summary>
    /// Texts the application link when asked and a phone number is present, then chooses the next
    /// page from that outcome and the submitted section.
    /// </summary>
    private async Task MaySendTextMessageAndDecideNavigation(bool? sendLoanAppLink, ApplicationSectionType applicationSectionType)
    {
        bool wasLoanAppLinkTextMessageSent = false;
        // Decide navigation & maybe send loan app link
        if (sendLoanAppLink != null && (bool)sendLoanAppLink)
        {
            string phoneNumber = string.Empty;
            // The number comes from the section that was submitted: pre-qualification data for
            // pre-qualification, General data otherwise.
            if(applicationSectionType == ApplicationSectionType.PreQualification){
                phoneNumber = NavigationContext.Application.PreQualificationSection.Data.PrimaryPhoneNumber;
            }else
            {
                phoneNumber = NavigationContext.Application.GeneralSection.Data.PrimaryPhoneNumber;
            }

            if (phoneNumber != string.Empty)
            {
                await LoanApplicationService.SendLoanApplicationLink(
                    NavigationContext.Application.ApplicationId,
                    phoneNumber,
                    CancellationToken.None);
                wasLoanAppLinkTextMessageSent = true;
            }
        }

        // Case trace: without full sections, the user always goes to the portal home. With full
        // sections, a non-pre-qualification submit goes home if a text was sent and to the
        // completion page if not, while a pre-qualification submit reopens the application at
        // General.
        if (!this.NavigationContext.FullApplicationSectionsAvailable || (applicationSectionType != ApplicationSectionType.PreQualification && wasLoanAppLinkTextMessageSent))
        {
            var homeUrl = this.RetailPortalHomePageUrl();
            this.Navigation.RedirectToUrl(homeUrl);
        }
        else if (applicationSectionType != ApplicationSectionType.PreQualification && !wasLoanAppLinkTextMessageSent)
        {
            this.Navigation.OpenApplicationComplete(this.NavigationContext.Application.ApplicationId);
        }
        else
        {
            this.Navigation.OpenApplication(this.NavigationContext.Application.ApplicationId, ApplicationStartSection.General, true);
        }
    }

    /// <summary>
    /// Builds the portal home address by appending "/home" to the configured RetailPortalUrl, and
    /// throws when the session lacks it, which aborts the navigation that asked for it.
    /// </summary>
    private string RetailPortalHomePageUrl()
    {
        var retailPortalHomeUrl = this.SessionContext?.RelatedProducts?.RetailPortalUrl;

        if (string.IsNullOrWhiteSpace(retailPortalHomeUrl))
            throw new Exception("No Retail Portal url was found.");

        return retailPortalHomeUrl + "/home";

    }

    /// <summary>
    /// Sequence numbers are fixed literals so that Blazor's diffing can match frames between
    /// renders; new frames need numbers not already used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (this.NavigationContext.CurrentSection == this.SectionType)
        {
            builder.OpenComponent<SectionHeading>(0);
            builder.AddAttribute(1, "Title", this.SectionTitle);
            builder.AddAttribute(2, "Index", this.NavigationContext.GetSectionIndex(this.SectionType));
            builder.AddAttribute(3, "IsActive", true);
            builder.CloseComponent();

            // OnSubmit is used instead of OnValidSubmit, so EditForm calls OnSubmit on every
            // submit and validation runs there.
            builder.OpenComponent<EditForm>(4);
            builder.AddAttribute(5, "Model", (object)this.SectionData);
            builder.AddAttribute(6, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, this.OnSubmit));
            builder.AddAttribute(7, "id", this.Id);
            builder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<FluentValidator>(9);
                // Receives the same context that OnSubmit validates with, so errors shown in the
                // form and the submit decision come from one source.
                formBuilder.AddAttribute(10, "ValidationContext", this.validationContext);
                formBuilder.CloseComponent();

                formBuilder.AddContent(12, this.ChildContent);

                formBuilder.AddMarkupContent(13, "<input type=\"hidden\" name=\"ioBlackBox\">");

                if (this.ShowButtons)
                {
                    formBuilder.OpenElement(14, "div");
                    formBuilder.AddAttribute(15, "class", "row");
                    formBuilder.OpenElement(16, "div");
                    formBuilder.AddAttribute(17, "class", "col text-center " + this.messageClass);
                    formBuilder.OpenElement(18, "strong");
                    formBuilder.AddContent(19, this.message);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(20, "div");
                    formBuilder.AddAttribute(21, "class", "row justify-content-end");

                    // Add Applicant shows only on the last non-pre-qualification section, while a
                    // single borrower is entered and more than one is allowed.
                    if (this.NavigationContext.CurrentSection != ApplicationSectionType.PreQualification
                        && this.IsSubmitAvailable
                        && this.NavigationContext.Application.MaximumNumberOfBorrowers > 1
                        && this.NavigationContext.Application.NumberOfBorrowers == 1)
                    {
                        formBuilder.OpenElement(22, "div");
                        formBuilder.AddAttribute(23, "class", "col-auto");
                        formBuilder.OpenElement(24, "button");
                        formBuilder.AddAttribute(25, "type", "button");
                        formBuilder.AddAttribute(26, "disabled", this.NavigationIsDisabled);
                        formBuilder.AddAttribute(27, "class", "btn btn-primary");
                        formBuilder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnAddApplicantClicked));
                        formBuilder.AddContent(29, this.AddApplicantLabel);
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();
                    }

                    if (this.IsPreviousAvailable)
                    {
                        formBuilder.OpenElement(30, "div");
                        formBuilder.AddAttribute(31, "class", "col-auto");
                        formBuilder.OpenElement(32, "button");
                        formBuilder.AddAttribute(33, "type", "button");
                        formBuilder.AddAttribute(34, "disabled", this.NavigationIsDisabled);
                        formBuilder.AddAttribute(35, "class", "btn btn-primary");
                        formBuilder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnPreviousClicked));
                        formBuilder.AddContent(37, this.BackLabel);
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();
                    }

                    if (this.IsNextAvailable)
                    {
                        formBuilder.OpenElement(38, "div");
                        formBuilder.AddAttribute(39, "class", "col-auto");
                        formBuilder.OpenElement(40, "button");
                        // A submit button, so clicking it goes through EditForm and OnSubmit
                        // rather than an onclick handler.
                        formBuilder.AddAttribute(41, "type", "submit");
                        formBuilder.AddAttribute(42, "disabled", this.NavigationIsDisabled);
                        formBuilder.AddAttribute(43, "class", "btn btn-primary");
                        formBuilder.AddContent(44, this.ContinueLabel);
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();
                    }
                    else if (this.IsSubmitAvailable)
                    {
                        formBuilder.OpenElement(45, "div");
                        formBuilder.AddAttribute(46, "class", "col-auto");
                        formBuilder.OpenElement(47, "button");
                        formBuilder.AddAttribute(48, "type", "submit");
                        formBuilder.AddAttribute(49, "disabled", this.NavigationIsDisabled);
                        formBuilder.AddAttribute(50, "class", "btn btn-primary");
                        formBuilder.AddContent(51, this.SubmitLabel);
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();
                    }

                    formBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
            return;
        }

        // Sections other than the current one render only their heading, marked inactive, with no
        // form.
        builder.OpenComponent<SectionHeading>(52);
        builder.AddAttribute(53, "Title", this.SectionTitle);
        builder.AddAttribute(54, "Index", this.NavigationContext.GetSectionIndex(this.SectionType));
        builder.AddAttribute(55, "IsActive", false);
        builder.CloseComponent();
    }
}
