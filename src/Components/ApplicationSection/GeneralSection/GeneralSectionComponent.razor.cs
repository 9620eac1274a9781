using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;

public class GeneralSectionComponent : ComponentBase
{
    [Parameter]
    public Model.LoanApplication Application { get; set; }

    [CascadingParameter]
    private SectionNavigationContext NavigationContext { get; set; }

    [Inject]
    private Navigation Navigation { get; set; }

    [Inject]
    private LoanApplicationService LoanApplicationService { get; set; }

    [Inject]
    private PhoneVerificationService PhoneVerificationService { get; set; }

    [Inject]
    private FluentValidationContext<GeneralSectionData> ValidationContext { get; set; }

    [Inject]
    private TemplateScriptsHelper TemplateScriptsHelper { get; set; }

    [Inject]
    private IStringLocalizer<GeneralSectionStrings> GeneralSectionStrings { get; set; }

    private GeneralSectionConfiguration Configuration => Application.GeneralSection.Configuration;

    private GeneralSectionData Data
    {
        get
        {
            if (Application.NumberOfBorrowers == 1)
            {
                return Application.GeneralSection.Data;
            }
            return Application.CoborrowerApplication!.GeneralSection.Data;
        }
    }

    private string verifiedPhone;

    private bool isBusy;

    private bool IsUserNameDisabled => isBusy || !Configuration.AllowUserCreation;

    private string SSNType
    {
        get
        {
            if (!Configuration.AllowUserCreation)
            {
                return "password";
            }
            return "text";
        }
    }

    private string MaskPattern
    {
        get
        {
            if (!Configuration.UseUsaPhoneFormat.GetValueOrDefault())
            {
                return "************************";
            }
            return "(000) 000-0000";
        }
    }


    private bool IsVerified {
        get {
            if(verifiedPhone == Data.PrimaryPhoneNumber)
                return Configuration.PhoneTypesToVerify.Contains (Data.PrimaryPhoneTypeId.Value);

            return false;
        }
    } 

    private bool PhoneVerificationRequired
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Data.PrimaryPhoneNumber))
            {
                return false;
            }
            if (!Data.PrimaryPhoneTypeId.HasValue)
            {
                return false;
            }
            return Configuration.MustVerifyPhone(Data.PrimaryPhoneTypeId.Value);
        }
    }

    private bool hasFirstNameFromPrequal;
    private bool DisableFirstName => isBusy || hasFirstNameFromPrequal;

    private bool hasMiddleNameFromPrequal;
    private bool DisableMiddleName => isBusy || hasMiddleNameFromPrequal;

    private bool hasLastNameFromPrequal;
    private bool DisableLastName => isBusy || hasLastNameFromPrequal;

    private bool hasSuffixFromPrequal;
    private bool DisableSuffix => isBusy || hasSuffixFromPrequal;

    private bool hasEmailAddressFromPrequal;
    private bool DisableEmailAddress => isBusy || hasEmailAddressFromPrequal;

    private bool hasBirthDateFromPrequal;
    private bool DisableBirthDate => isBusy || hasBirthDateFromPrequal;

    private bool hasSsnFromPrequal;
    private bool DisableSsn => isBusy || hasSsnFromPrequal;

    private bool hasPrimaryPhoneNumberFromPrequal;
    private bool DisablePrimaryPhoneNumber => isBusy || hasPrimaryPhoneNumberFromPrequal;

    private bool hasPrimaryPhoneTypeIdFromPrequal;
    private bool DisablePrimaryPhoneTypeId => isBusy || hasPrimaryPhoneTypeIdFromPrequal;


    protected override async Task OnInitializedAsync()
    {
        NavigationContext.GetSectionIndex(Model.ApplicationSectionType.General);

        await TemplateScriptsHelper.SetBiocatchWupContext(NavigationContext.GetSectionIndex(Model.ApplicationSectionType.General));

        // PreFill Data
        if (Application.PreQualificationSection.Data.HasBeenSubmitted)
        {
            Data.FirstName = Application.PreQualificationSection.Data.FirstName;
            Data.MiddleName = Application.PreQualificationSection.Data.MiddleName;
            Data.LastName = Application.PreQualificationSection.Data.LastName;
            Data.Suffix = Application.PreQualificationSection.Data.Suffix;
            Data.EmailAddress = Application.PreQualificationSection.Data.EmailAddress;
            Data.BirthDate = Application.PreQualificationSection.Data.BirthDate;
            Data.SSN = Application.PreQualificationSection.Data.SSN;
            Data.SsnLast4 = Application.PreQualificationSection.Data.SsnLast4;
            Data.PrimaryPhoneNumber = Application.PreQualificationSection.Data.PrimaryPhoneNumber;
            Data.PrimaryPhoneTypeId = Application.PreQualificationSection.Data.PrimaryPhoneTypeId;

            hasFirstNameFromPrequal = string.IsNullOrWhiteSpace(Data.FirstName)? false: true;
            hasMiddleNameFromPrequal = string.IsNullOrWhiteSpace(Data.MiddleName)? false: true;
            hasLastNameFromPrequal = string.IsNullOrWhiteSpace(Data.LastName)? false: true;
            hasSuffixFromPrequal = string.IsNullOrWhiteSpace(Data.Suffix)? false: true;
            hasEmailAddressFromPrequal = string.IsNullOrWhiteSpace(Data.EmailAddress)? false: true;
            hasBirthDateFromPrequal = Data.BirthDate.HasValue;
            hasSsnFromPrequal = string.IsNullOrWhiteSpace(Data.SSN)? false: true;
            hasPrimaryPhoneNumberFromPrequal = string.IsNullOrWhiteSpace(Data.PrimaryPhoneNumber)? false: true;
            hasPrimaryPhoneTypeIdFromPrequal = Data.PrimaryPhoneTypeId.HasValue;
        }
    }

    private async Task OnAfterApplicationUpdate(ApplicationSectionDetails applicationSectionDetails)
    {
        if (applicationSectionDetails.ApplicationSectionType != Model.ApplicationSectionType.General)
        {
            return;
        }

        Console.WriteLine ($"GeneralSectionComponent.razor.OnInitializedAsync :    First Name => {Data.FirstName}");
        Console.WriteLine ($"GeneralSectionComponent.razor.OnInitializedAsync :    Last  Name => {Data.LastName}");
        Console.WriteLine ($"GeneralSectionComponent.razor.OnInitializedAsync : Email Address => {Data.EmailAddress}");
        Console.WriteLine (string.Empty);

        CustomerExistActionDetails customerExists = new CustomerExistActionDetails ();

        if(Application.NumberOfBorrowers > 1)       // Make sure the Coborrower gets the customer created as well.
            await LoanApplicationService.Register (Application, CancellationToken.None);
        else {    // don't make a call if this is a coborrower
            customerExists = await LoanApplicationService.CheckCustomerExists (Application.ApplicationId, CancellationToken.None);
            // A prompt page replaces the move on to the next section.
            applicationSectionDetails.CancelNavigation = customerExists.Action != CustomerExistsAction.Continue;

            #if DEBUG
            Console.WriteLine ($"GeneralSectionComponent.razor._OnAfterApplicationUpdated: Action to take  => Value: {customerExists.Action.ToString()}");
            Console.WriteLine  () ;
            #endif

            // Handle Enumerated Action
            switch (customerExists.Action) {
                case CustomerExistsAction.PromptLogin:
                    #if DEBUG
                    Console.WriteLine ("GeneralSectionComponent.razor._OnAfterApplicationUpdated:  PromptLogin Invoked...");
                    #endif
        
                    Navigation.OpenCustomerExistsLoginPrompt (Application.ApplicationId, Data.FirstName, customerExists.OverrideLoginURL);
                    return;

                case CustomerExistsAction.PromptRegister:
                    #if DEBUG
                    Console.WriteLine ("GeneralSectionComponent.razor._OnAfterApplicationUpdated:  PromptRegister Invoked...");
                    #endif

                    Navigation.OpenCustomerExistsRegisterPrompt (Application.ApplicationId, Data.FirstName);
                    return;
                case CustomerExistsAction.PromptHelp:
                    #if DEBUG
                    Console.WriteLine ("GeneralSectionComponent.razor._OnAfterApplicationUpdated:  PromptHelp Invoked...");
                    #endif

                    Navigation.OpenCustomerExistsGeneralPrompt (Application.ApplicationId, Data.FirstName);
                    return;
            }

            if (!customerExists.IsMobileProfileComplete)
            {
                // Create a new user/customer
                await LoanApplicationService.Register (Application, CancellationToken.None);
            }    
        }

        if (Application.NumberOfBorrowers > 1)      // Allow Account Creation for Coborrower
            Configuration.AllowUserCreation = true;    // Create a new user/customer
        else                                    // No Account Creation for PrimaryBorrower
            Configuration.AllowUserCreation = false;   // Do not create a new user/customer

        bool scriptsFlag = true;

        // Run Scripts
        await TemplateScriptsHelper.RunScripts(NavigationContext.IsOnLastSection, Application.ApplicationId, NavigationContext.GetSectionIndex(Model.ApplicationSectionType.General), NavigationContext.Application, scriptsFlag);
    }

    private async Task OnPhoneNumberBlur(FocusEventArgs args)
    {
        var oldIsVerified = Data.IsPhoneNumberVerified;
        await HandlePhoneVerifiedInSession();
        if (oldIsVerified != Data.IsPhoneNumberVerified)
        {
            var field = FieldIdentifier.Create(() => Data.PrimaryPhoneNumber);
            await ValidationContext.ValidateField(field);
        }
    }

    private async Task HandlePhoneVerifiedInSession()
    {
        if (!PhoneVerificationRequired)
        {
            return;
        }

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
        Data.IsPhoneNumberVerified = false;

        BeginVerificationResult registrationResult = await PhoneVerificationService.BeginVerification(Application.ApplicationId, Data.PrimaryPhoneNumber);
        if (!registrationResult.NeedsConfirmation && !registrationResult.HasError)
        {
            Data.IsPhoneNumberVerified = true;
            verifiedPhone = Data.PrimaryPhoneNumber;
            var field = FieldIdentifier.Create(() => Data.PrimaryPhoneNumber);
            await ValidationContext.ValidateField(field);

            this.StateHasChanged();
            return;
        }

        await LoanApplicationService.UpdateV2(Application, CancellationToken.None, Application.NumberOfBorrowers);
        Navigation.OpenPhoneVerification(Application.ApplicationId, Data.PrimaryPhoneNumber, Model.ApplicationStartSection.General);
    }

    private async Task OnSectionEntered(ApplicationSectionType sectionType)
    {
        if (sectionType != Model.ApplicationSectionType.General)
        {
            return;
        }

        // A co-borrower creates their own account, so their General asks for the SSN and a login.
        Configuration.AllowUserCreation |= Application.NumberOfBorrowers > 1;
        await HandlePhoneVerifiedInSession();
    }

    private void BusyChanged(bool newBusy)
    {
        isBusy = newBusy;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SectionEditForm<GeneralSectionData, GeneralSectionConfiguration>>(0);
        builder.AddAttribute(1, "SectionType", Model.ApplicationSectionType.General);
        builder.AddAttribute(2, "SectionTitle", Configuration.Title);
        builder.AddAttribute(3, "SectionData", Data);
        builder.AddAttribute(4, "SectionConfiguration", Configuration);
        builder.AddAttribute(5, "IsBusyChanged", EventCallback.Factory.Create<bool>(this, BusyChanged));
        builder.AddAttribute(6, "AfterApplicationUpdate", EventCallback.Factory.Create<ApplicationSectionDetails>(this, OnAfterApplicationUpdate));
        builder.AddAttribute(7, "Id", "general-section-form");
        builder.AddAttribute(8, "ValidationContext", ValidationContext);
        builder.AddAttribute(9, "OnEnterSection", EventCallback.Factory.Create<ApplicationSectionType>(this, OnSectionEntered));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderSectionContent);
        builder.CloseComponent();
    }

    private void RenderSectionContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        // Name
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row row-cols-1 row-cols-lg-4");
        AddTextInput(builder, 4, "first-name", null, Configuration.FirstName, () => Data.FirstName, 64, DisableFirstName, "NO-NUMBER", Data.FirstName, value => Data.FirstName = value);
        AddTextInput(builder, 5, "middle-name", null, Configuration.MiddleName, () => Data.MiddleName, 32, DisableMiddleName, "NO-NUMBER", Data.MiddleName, value => Data.MiddleName = value);
        AddTextInput(builder, 6, "last-name", null, Configuration.LastName, () => Data.LastName, 32, DisableLastName, "NO-NUMBER", Data.LastName, value => Data.LastName = value);
        builder.OpenComponent<FormInputSelectTelerik>(7);
        builder.AddAttribute(8, "Id", "suffix");
        builder.AddAttribute(9, "FieldConfiguration", Configuration.Suffix);
        builder.AddAttribute(10, "ValidationFor", (Expression<Func<string>>)(() => Data.Suffix));
        builder.AddAttribute(11, "IsDisabled", DisableSuffix);
        builder.AddAttribute(12, "OptionList", Configuration.SuffixSelectList);
        builder.AddAttribute(13, "Value", Data.Suffix);
        builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.Suffix = value));
        builder.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => Data.Suffix));
        builder.CloseComponent();
        builder.CloseElement();

        // Email
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "row row-cols-1 row-cols-lg-2");
        AddTextInput(builder, 18, "email-address", null, Configuration.EmailAddress, () => Data.EmailAddress, 48, DisableEmailAddress, null, Data.EmailAddress, value => Data.EmailAddress = value);
        builder.CloseElement();

        // Phone
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row row-cols-1 row-cols-lg-4");
        builder.OpenComponent<PatternMaskedFormInputText>(21);
        builder.AddAttribute(22, "Id", "primary-phone-number");
        builder.AddAttribute(23, "FieldConfiguration", Configuration.PrimaryPhoneNumber);
        builder.AddAttribute(24, "ValidationFor", (Expression<Func<string>>)(() => Data.PrimaryPhoneNumber));
        builder.AddAttribute(25, "MaskPattern", MaskPattern);
        builder.AddAttribute(26, "Placeholder", "(###) ###-####");
        builder.AddAttribute(27, "PhoneSymbolsOnly", true);
        builder.AddAttribute(28, "IsDisabled", DisablePrimaryPhoneNumber);
        builder.AddAttribute(29, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnPhoneNumberBlur));
        builder.AddAttribute(30, "Value", Data.PrimaryPhoneNumber);
        builder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.PrimaryPhoneNumber = value));
        builder.AddAttribute(32, "ValueExpression", (Expression<Func<string>>)(() => Data.PrimaryPhoneNumber));
        builder.CloseComponent();
        builder.OpenComponent<FormInputSelect<OptionItem, uint?>>(33);
        builder.AddAttribute(34, "FieldConfiguration", Configuration.PrimaryPhoneTypeId);
        builder.AddAttribute(35, "Id", "primary-phone-type");
        builder.AddAttribute(36, "IsDisabled", DisablePrimaryPhoneTypeId);
        builder.AddAttribute(37, "ValidateFieldsManually", new ValidateFieldsManuallyArgs
        {
            ValidationContext = ValidationContext,
            FieldNames = new[] { "PrimaryPhoneNumber", "PrimaryPhoneTypeId" }
        });
        builder.AddAttribute(38, "ValidationFor", (Expression<Func<uint?>>)(() => Data.PrimaryPhoneTypeId));
        builder.AddAttribute(39, "Value", Data.PrimaryPhoneTypeId);
        builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<uint?>(this, value => Data.PrimaryPhoneTypeId = value));
        builder.AddAttribute(41, "ValueExpression", (Expression<Func<uint?>>)(() => Data.PrimaryPhoneTypeId));
        builder.CloseComponent();
        if (PhoneVerificationRequired)
        {
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col align-self-end");
            if (IsVerified)
            {
                builder.AddMarkupContent(44, "<p class=\"fw-bold text-success\">Phone number is verified <i class=\"far fa-check-circle\"></i></p>");
            }
            else
            {
                builder.OpenElement(45, "button");
                builder.AddAttribute(46, "type", "button");
                builder.AddAttribute(47, "class", "btn btn-primary");
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginTextVerification));
                builder.AddContent(49, GeneralSectionStrings["BeginVerification"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(50, "\r\n<br>\r\n<span>&nbsp;</span>");
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // Birth date and SSN
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "row row-cols-1 row-cols-lg-4");
        builder.OpenComponent<FormDateInput>(53);
        builder.AddAttribute(54, "Id", "birth-date");
        builder.AddAttribute(55, "FieldConfiguration", Configuration.BirthDate);
        builder.AddAttribute(56, "ValidationFor", (Expression<Func<DateTime?>>)(() => Data.BirthDate));
        builder.AddAttribute(57, "Min", (DateTime?)new DateTime(1900, 1, 1));
        builder.AddAttribute(58, "IsDisabled", DisableBirthDate);
        builder.AddAttribute(59, "Value", Data.BirthDate);
        builder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Data.BirthDate = value));
        builder.AddAttribute(61, "ValueExpression", (Expression<Func<DateTime?>>)(() => Data.BirthDate));
        builder.CloseComponent();
        if (Configuration.AllowUserCreation)
        {
            AddSsnInput(builder, 62, "ssn", Configuration.SSN, () => Data.SSN, Data.SSN, value => Data.SSN = value);
            AddSsnInput(builder, 63, "confirm-ssn", Configuration.ConfirmSSN, () => Data.ConfirmSSN, Data.ConfirmSSN, value => Data.ConfirmSSN = value);
        }
        builder.CloseElement();

        // Heard about and military status
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "row row-cols-1 row-cols-lg-4");
        builder.OpenComponent<FormInputSelect<OptionItem, uint?>>(66);
        builder.AddAttribute(67, "Id", "heard-about-id");
        builder.AddAttribute(68, "FieldConfiguration", Configuration.HeardAboutId);
        builder.AddAttribute(69, "ValidationFor", (Expression<Func<uint?>>)(() => Data.HeardAboutId));
        builder.AddAttribute(70, "IsDisabled", isBusy);
        builder.AddAttribute(71, "Value", Data.HeardAboutId);
        builder.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<uint?>(this, value => Data.HeardAboutId = value));
        builder.AddAttribute(73, "ValueExpression", (Expression<Func<uint?>>)(() => Data.HeardAboutId));
        builder.CloseComponent();
        builder.OpenComponent<FormRadioGroup<Item<bool>, bool?>>(74);
        builder.AddAttribute(75, "Id", "is-military");
        builder.AddAttribute(76, "FieldConfiguration", Configuration.IsMilitary);
        builder.AddAttribute(77, "ValidationFor", (Expression<Func<bool?>>)(() => Data.IsMilitary));
        builder.AddAttribute(78, "IsDisabled", isBusy);
        builder.AddAttribute(79, "Value", Data.IsMilitary);
        builder.AddAttribute(80, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => Data.IsMilitary = value));
        builder.AddAttribute(81, "ValueExpression", (Expression<Func<bool?>>)(() => Data.IsMilitary));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(82, "<hr>");

        // Login
        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "row row-cols-1 row-cols-lg-2");
        AddTextInput(builder, 85, "username", null, Configuration.Username, () => Data.Username, 128, IsUserNameDisabled, null, Data.Username, value => Data.Username = value);
        builder.CloseElement();
        if (Configuration.AllowUserCreation)
        {
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "row row-cols-1 row-cols-lg-2");
            AddTextInput(builder, 88, "password", "password", Configuration.Password, () => Data.Password, null, isBusy, null, Data.Password, value => Data.Password = value);
            AddTextInput(builder, 89, "confirm-password", "password", Configuration.ConfirmPassword, () => Data.ConfirmPassword, null, isBusy, null, Data.ConfirmPassword, value => Data.ConfirmPassword = value);
            builder.CloseElement();
        }

        // Consents
        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "row row-cols-1");
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "col");
        builder.OpenComponent<ConsentDocumentList>(94);
        builder.AddAttribute(95, "Documents", Configuration.ConsentDocuments);
        builder.AddAttribute(96, "Title", Configuration.ConsentsTitle);
        builder.AddAttribute(97, "ValidationFor", (Expression<Func<uint[]>>)(() => Data.SelectedConsentDocumentIds));
        builder.AddAttribute(98, "IsDisabled", isBusy);
        builder.AddAttribute(99, "SelectedDocumentIds", Data.SelectedConsentDocumentIds);
        builder.AddAttribute(100, "SelectedDocumentIdsChanged", EventCallback.Factory.Create<uint[]>(this, value => Data.SelectedConsentDocumentIds = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void AddTextInput(RenderTreeBuilder builder, int sequence, string id, string type, ApplicationField fieldConfiguration, Expression<Func<string>> valueExpression, int? maxLength, bool isDisabled, string charactersAllowed, string value, Action<string> valueChanged)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<FormInputText>(0);
        builder.AddAttribute(1, "Id", id);
        if (type != null)
        {
            builder.AddAttribute(2, "Type", type);
        }
        builder.AddAttribute(3, "FieldConfiguration", fieldConfiguration);
        builder.AddAttribute(4, "ValidationFor", valueExpression);
        if (maxLength.HasValue)
        {
            builder.AddAttribute(5, "MaxLength", maxLength);
        }
        builder.AddAttribute(6, "IsDisabled", isDisabled);
        if (charactersAllowed != null)
        {
            builder.AddAttribute(7, "CharactersAllowed", charactersAllowed);
        }
        builder.AddAttribute(8, "Value", value);
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.AddAttribute(10, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void AddSsnInput(RenderTreeBuilder builder, int sequence, string id, ApplicationField fieldConfiguration, Expression<Func<string>> valueExpression, string value, Action<string> valueChanged)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PatternMaskedFormInputText>(0);
        builder.AddAttribute(1, "Id", id);
        builder.AddAttribute(2, "MaskPattern", "000-00-0000");
        builder.AddAttribute(3, "FieldConfiguration", fieldConfiguration);
        builder.AddAttribute(4, "ValidationFor", valueExpression);
        builder.AddAttribute(5, "IsDisabled", isBusy);
        builder.AddAttribute(6, "Value", value);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.AddAttribute(8, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
