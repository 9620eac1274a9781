/*
 * Holds the bank step of a loan application and keeps its bank fields for the primary borrower or,
 * when there is more than one borrower, for the co-borrower. When the application uses OmniaPay
 * ACH, OnInitializedAsync chooses between the embedded bank form and a locked summary with a
 * change option. For a signed-in user, each render while the form is shown calls SetUpBankForm,
 * which asks the page script to mount the form. The script reports back through the static
 * FinixBankActions, which forwards to SaveFinix on the instance held in finixBankAction. SaveFinix
 * tokenizes the result, fills Data, locks the fields and switches to the summary.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Zenlaria.App.Components.Providers;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Shared.Api.Models.Bank;
using Zenlaria.Shared.Api.Models.Bank.OmniaPay;
using Zenlaria.Shared.Api.Models.CardProcessing.OmniaPay;
using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;
using Zenlaria.Shared.Api.Models.Finix;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;
public partial class BankSection
{
    [Parameter]
    public Model.LoanApplication Application { get; set; }

    [CascadingParameter]
    public EditContext EditContext { get; set; } = null!;

    [CascadingParameter]
    private SectionNavigationContext NavigationContext { get; set; }

    [Inject]
    private ILogger<BankSection> Logger { get; set; } = null!;

    [Inject]
    private BankProvider BankProvider { get; set; } = null!;

    [Inject]
    private IStringLocalizer<BankSectionStrings> StringResource { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private IProfileProvider ProfileProvider { get; set; } = null!;

    [Inject]
    private SessionContext SessionContext { get; set; } = null!;

    [Inject]
    private TemplateScriptsHelper TemplateScriptsHelper { get; set; } = null!;

    [Inject]
    private LoanApplicationProvider LoanApplicationProvider { get; set; } = null!;

    [Inject]
    private IJSRuntime Js { get; set; } = null!;

    [Inject]
    private AppJavascript AppJavascript { get; set; } = null!;


    /// <summary>
    /// Static, so one value is shared by every instance. OnInitializedAsync points it at the newest
    /// instance, and it must be set before the script calls FinixBankActions.
    /// </summary>
    private static Func<string, Task> finixBankAction;

    private CustomerProfile customer;
    private Guid? appId;
    private bool isBusy;
    private bool isSame;
    private bool isBankLookupBusy;
    private bool isAccountTypeDisabled;
    private bool isAccountRoutingNumberDisabled;
    private bool isAccountNumberDisabled;
    private bool showOmniaPay;
    private bool showOmniaPayChange;
    /// <summary>
    /// Cached store id, where zero means not yet resolved. See GetStoreId.
    /// </summary>
    private uint storeId;
    /// <summary>
    /// Message shown for the embedded form. SaveFinix clears it at its start.
    /// </summary>
    private string opErrors = string.Empty;

    /// <summary>
    /// The routing field is locked while a save is busy or while a bank name lookup runs.
    /// </summary>
    private bool IsRoutingDisabled => isBusy || isBankLookupBusy;
    /// <summary>
    /// When the has-bank-account question is visible, details show only once it is answered yes.
    /// When the question is hidden, details always show.
    /// </summary>
    private bool ShowBankDetails => Configuration.HasBankAccount.IsVisible ? Configuration.HasBankAccount.IsVisible && Data.HasBankAccount.HasValue && Data.HasBankAccount.Value : true;
    private bool ShowAddCards => Configuration.BankAddCards.IsVisible;
    private BankSectionConfiguration Configuration => Application.BankSection.Configuration;
    /// <summary>
    /// With exactly one borrower this is the primary section's data, and with any other count it is
    /// the co-borrower's. Every edit in this class goes to whichever one applies.
    /// </summary>
    private BankSectionData Data => Application.NumberOfBorrowers == 1 ? Application.BankSection.Data : Application.CoborrowerApplication.BankSection.Data;

    /// <summary>
    /// Entry point for the page script. It passes the script's payload string on to
    /// finixBankAction.
    /// </summary>
    [JSInvokable]
    public static async Task FinixBankActions(string data)
    {
        await finixBankAction(data);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Registers this instance as the target of FinixBankActions, and a later instance replaces
        // it.
        finixBankAction = FinixBankAction;

        //How to decide on which payment method to show
        if (Application.IsOmniaPayAch)
        {
            // An empty account number means no bank is chosen yet, so the form is shown. Otherwise
            // the saved account is shown with all three fields locked and a change option.
            if (string.IsNullOrWhiteSpace(Data.AccountNumber))
            {
                showOmniaPay = true;
            }
            else
            {
                isAccountTypeDisabled = true;
                isAccountRoutingNumberDisabled = true;
                isAccountNumberDisabled = true;

                showOmniaPay = false;
                showOmniaPayChange = true;
            }
        }




        appId = Application?.ApplicationId ?? default;
        // The profile loads only for a signed-in user who is not a co-borrower. BankAddCards
        // becomes true when that profile has at least one card.
        if (SessionContext.IsAuthenticated && !(SessionContext.UserKind.HasValue && SessionContext.UserKind.Value == UserKind.Coborrower))
        {
            customer = await ProfileProvider.GetCustomerProfile();
            Data.BankAddCards = customer?.Cards != null && customer.Cards.Any();
        }

        StateHasChanged();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // This runs after every render, not only the first, so the form setup repeats while
        // showOmniaPay stays true. A successful save sets it false and stops the repeats.
        if (SessionContext.IsAuthenticated && showOmniaPay)
        {
            await SetUpBankForm(false);
        }
    }

    /// <summary>
    /// Fetches the bank info and sets up the embedded bank form. A failure of the provider or JS
    /// call is logged and shown through opErrors.
    /// </summary>
    private async Task SetUpBankForm(bool isChange)
    {
        try
        {
            OmniaPayBankInfo response = await BankProvider.GetOmniaPayBankInfo();
            string finixAccountId = response.ApplicationId;
            string environment = "Sandbox";

            // Without an application id from the provider, no form is mounted. IsSandbox false
            // switches the environment from Sandbox to Live.
            if (!string.IsNullOrWhiteSpace(finixAccountId))
            {
                if (!response.IsSandbox)
                {
                    environment = "Live";
                }

                string lang = await AppJavascript.GetCulture();

                // The final flag is false after a render and true from ChangeBank; its meaning
                // lies in the script.
                await Js.InvokeVoidAsync("setFinixBankIframe", environment, finixAccountId, lang, isChange);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed while setting up the bank form");
            opErrors = StringResource["BankResponseErrorTryAgain", ex.Message];
        }
    }

    private async Task OnSectionEntered()
    {
        // Makes the same user check as OnInitializedAsync, and also stores the fresh profile on
        // SessionContext.
        if (SessionContext.IsAuthenticated && !(SessionContext.UserKind.HasValue && SessionContext.UserKind.Value == UserKind.Coborrower))
        {
            customer = await ProfileProvider.GetCustomerProfile();
            Data.BankAddCards = customer?.Cards != null && customer.Cards.Any();
            SessionContext.SetCustomer(customer);
        }

        StateHasChanged();
    }

    private async Task AddCard()
    {
        await Task.Run(() =>
        {
            // Opens the add-card page for this application, using the appId set in
            // OnInitializedAsync.
            NavigationManager.NavigateTo($"loan-application/{appId}/bank/card/add", false);
        });
    }

    private async Task OnRoutingNumberBlur()
    {
        await SetBankNameFromRoutingNumber();
    }

    private async Task SetBankNameFromRoutingNumber()
    {
        // The lookup runs only for exactly nine characters. For example, an eight-character entry
        // returns at once and leaves Name and the failure flag as they were.
        if ((Data.RoutingNumber?.Length ?? 0) != 9)
        {
            return;
        }

        // Name and the failure flag are reset before the call, so a name from an earlier routing
        // number does not remain.
        Data.Name = string.Empty;
        Data.BankNameLookupFailed = false;

        isBankLookupBusy = true;
        try
        {
            Data.Name = string.Empty;
            var result = await BankProvider.GetBankName(Data.RoutingNumber, CancellationToken.None);

            if (!string.IsNullOrEmpty(result))
            {
                Data.Name = result;
            }
            else
            {
                // An empty result marks the lookup as failed. A thrown exception is only logged,
                // which leaves the flag false and Name empty.
                Data.BankNameLookupFailed = true;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed while looking up bank name for routing number {routingNumber}", Data.RoutingNumber);
        }
        finally
        {
            // Clearing the flag here re-enables the routing field through IsRoutingDisabled, even
            // after a failure.
            isBankLookupBusy = false;
        }
    }

    /// <summary>
    /// When isSame is true, this copies each bank field from the primary borrower's section into
    /// Data. When it is false, it clears them. Consent selections are cleared in both cases.
    /// </summary>
    private void SameAsBorrower(bool isSame)
    {
        this.isSame = isSame;
        if (isSame)
        {
            Data.AccountNumber = Application.BankSection.Data.AccountNumber;
            Data.AccountType = Application.BankSection.Data.AccountType;
            Data.BankNameLookupFailed = Application.BankSection.Data.BankNameLookupFailed;
            Data.CurrentBalance = Application.BankSection.Data.CurrentBalance;
            Data.HasBankAccount = Application.BankSection.Data.HasBankAccount;
            Data.LocalId = Application.BankSection.Data.LocalId;
            Data.Name = Application.BankSection.Data.Name;
            Data.RoutingNumber = Application.BankSection.Data.RoutingNumber;
            Data.SelectedConsentDocumentIds = null;
            Data.AccountOpenDate = Application.BankSection.Data.AccountOpenDate;
            Data.BankTokenId = Application.BankSection.Data.BankTokenId;
        }
        else
        {
            Data.AccountNumber = null;
            Data.AccountType = null;
            Data.BankNameLookupFailed = false;
            Data.CurrentBalance = null;
            Data.HasBankAccount = null;
            Data.LocalId = null;
            Data.Name = null;
            Data.RoutingNumber = null;
            Data.SelectedConsentDocumentIds = null;
            Data.AccountOpenDate = null;
            Data.BankTokenId = null;
        }
    }

    private void BusyChanged(bool newBusy)
    {
        // Feeds IsRoutingDisabled together with isBankLookupBusy.
        isBusy = newBusy;
    }

    private async Task OnAfterApplicationUpdate()
    {
        // Passes on whether this is the last section, the application id, the index of the Bank
        // section and the navigation context's application.
        await TemplateScriptsHelper
                .RunScripts(
                    NavigationContext.IsOnLastSection,
                    Application.ApplicationId,
                    NavigationContext.GetSectionIndex(ApplicationSectionType.Bank),
                    NavigationContext.Application);
    }

    /// <summary>
    /// Resolves the store id in three steps and stops at the first non-zero one: the cached field,
    /// then the store selection section, then ResolveStore. For example, with no cache and a
    /// LocationStoreId of 0, the resolved value is cached and returned. A zero result is not
    /// cached, so the next call asks again.
    /// </summary>
    private async Task<uint> GetStoreId()
    {
        if (storeId > 0) return storeId;

        storeId = Application?.StoreSelectionSection?.Data?.LocationStoreId ?? 0;
        if (storeId > 0) return storeId;

        var storeResult = await LoanApplicationProvider.ResolveStore(Application.ApplicationId, 0, CancellationToken.None);
        storeId = storeResult.ResolvedStoreLocation;

        return storeId;
    }

    private async Task FinixBankAction(string data)
    {
        await SaveFinix(data);
    }

    private async Task SaveFinix(string data)
    {
        opErrors = string.Empty;

        if (!string.IsNullOrWhiteSpace(data))
        {
            try
            {
                var token = new FinixTokenData();
                // The payload holds either a token with an Id or an error object. A null token, or
                // one whose Id is blank, falls through to the error branch.
                token = JsonSerializer.Deserialize<FinixTokenData>(data);

                if (token != null && !string.IsNullOrWhiteSpace(token.Id))
                {
                    // Exchanges the token id for masked bank details and a vault token.
                    BankTokenResponse bankInfo = await BankProvider.TokenizeFinixBank(token.Id);

                    if (bankInfo != null)
                    {
                        // Only the last four characters of the masked number are kept, so a masked
                        // value ending in 6789 stores 6789. A value shorter than four characters
                        // throws and is handled by the catch below.
                        Data.AccountNumber = bankInfo.MaskedAccountNumber.Substring(bankInfo.MaskedAccountNumber.Length - 4);

                        // Personal and business accounts map to the same type. Any other type
                        // string leaves AccountType as it was.
                        switch (bankInfo.AccountType)
                        {
                            case "PERSONAL_CHECKING":
                            case "BUSINESS_CHECKING":
                                Data.AccountType = AccountType.Checking;
                                break;
                            case "PERSONAL_SAVINGS":
                            case "BUSINESS_SAVINGS":
                                Data.AccountType = AccountType.Savings;
                                break;
                        }

                        Data.RoutingNumber = bankInfo.RoutingNumber;
                        // The routing number from the token goes through the same name lookup as
                        // manual entry. It is awaited so Name is set before the re-render.
                        await SetBankNameFromRoutingNumber();

                        Data.BankTokenId = bankInfo.VaultToken;

                        // Locks the fields and switches to the summary, the same state
                        // OnInitializedAsync sets for an existing account.
                        isAccountTypeDisabled = true;
                        isAccountRoutingNumberDisabled = true;
                        isAccountNumberDisabled = true;
                        showOmniaPay = false;
                        showOmniaPayChange = true;

                        StateHasChanged();
                    }
                }
                else
                {
                    var response = JsonSerializer.Deserialize<FinixErrorResponse>(data);

                    // Only a non-empty error list is read, and the first error's message decides
                    // the text.
                    if (response != null && response.Total > 0 && response.Embedded != null && response.Embedded.Errors != null && response.Embedded.Errors.Count > 0)
                    {
                        // For the nine-digit routing error, that specific text goes into the
                        // BankErrorTryAgain template. For any other message, opErrors is still
                        // empty at this point, so the template receives an empty string.
                        if (response.Embedded.Errors[0].Message == "bank_code must be exactly 9 numeric characters")
                            opErrors = StringResource["RoutingNumber9Digits"];

                        opErrors = StringResource["BankErrorTryAgain", opErrors];
                    }
                    else
                    {
                        opErrors = StringResource["BankResponseError"];
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure to parse the payload or to tokenize shows the exception message.
                opErrors = StringResource["BankResponseErrorTryAgain", ex.Message];
            }
        }
        else
        {
            // A null or whitespace payload from the script gets its own message.
            opErrors = StringResource["BankResponseErrorNoResponse"];
        }

        StateHasChanged();
    }

    /// <summary>
    /// async void: the caller cannot observe exceptions, so SetUpBankForm catches those of the
    /// provider or JS call and shows them through opErrors.
    /// </summary>
    private async void ChangeBank()
    {
        // Clears the chosen account the same way SameAsBorrower(false) does. It then sets
        // HasBankAccount to true so ShowBankDetails keeps the details visible, and shows the
        // embedded form again.
        Data.AccountNumber = null;
        Data.AccountType = null;
        Data.BankNameLookupFailed = false;
        Data.CurrentBalance = null;
        Data.LocalId = null;
        Data.Name = null;
        Data.RoutingNumber = null;
        Data.SelectedConsentDocumentIds = null;
        Data.AccountOpenDate = null;
        Data.BankTokenId = null;

        Data.HasBankAccount = true;

        showOmniaPay = true;
        showOmniaPayChange = false;

        await SetUpBankForm(true);

        // Re-renders so the form area and any message in opErrors appear.
        StateHasChanged();
    }
}
