/*
 * Holds per-session state: a session id, the login (token, user name and user kind) pushed to the
 * page through AppJavascript, the customer profile, related product links, and flags for Biocatch,
 * Iovation and forced language. Prepare must run first; it creates a fresh session id and loads
 * the stored login and the products in parallel. CompleteLogin and ClearLogin update the login
 * fields, push them to JavaScript and then raise OnLoginChanged so listeners can refresh.
 */
using Microsoft.JSInterop;
using Zenlaria.App.Components.Instrumentation;
using Zenlaria.App.Components.Providers;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;
using Zenlaria.Shared.Api.Models.System;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class SessionContext
{
    private readonly AppJavascript appJavascript;
    private readonly ITracker tracker;
    private readonly IProductsProvider productsProvider;
    private readonly Microsoft.JSInterop.IJSRuntime js;
    private string? authenticationToken = null;
    private string? sessionId = null;
    private string? userName = null;
    private UserKind? userKind = null;
    private CustomerProfile? customer = null;
    private TemplateScriptsHelper.ScriptLoadStatus scriptsLoaded;
    private bool biocatchEnabled = false;
    private bool iovationEnabled = false;
    /// <summary>
    /// Starts true, so English is forced until SetForceLanguage is called with another value.
    /// </summary>
    private bool forceLanguage = true;
    private RelatedProducts? relatedProducts = null;

    public SessionContext(AppJavascript appJavascript, ITracker tracker, IProductsProvider productsProvider, Microsoft.JSInterop.IJSRuntime js)
    {
        this.appJavascript = appJavascript ?? throw new ArgumentNullException(nameof(appJavascript));
        this.tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
        this.productsProvider = productsProvider ?? throw new ArgumentNullException(nameof(productsProvider));
        this.js = js ?? throw new ArgumentNullException(nameof(js));
    }
    public string SessionId => sessionId;
    public TemplateScriptsHelper.ScriptLoadStatus ScriptsLoaded => scriptsLoaded;
    public bool BiocatchEnabled => biocatchEnabled;
    public bool IovationEnabled => iovationEnabled;
    public bool ForceLanguage => forceLanguage;

    public string? AuthenticationToken => authenticationToken;

    /// <summary>
    /// Any non-empty token counts as authenticated; the token itself is not checked here.
    /// </summary>
    public bool IsAuthenticated => !string.IsNullOrEmpty(authenticationToken);

    public string? UserName => userName;
    public UserKind? UserKind => userKind;
    public CustomerProfile? Customer => customer;

    public RelatedProducts? RelatedProducts => relatedProducts;
    /// <summary>
    /// Always empty.
    /// </summary>
    public string? ApiKey => string.Empty;

    public event EventHandler<EventArgs>? OnLoginChanged;
    public event EventHandler<EventArgs>? OnForceLanguageChanged;

    public async Task Prepare()
    {
        // Each call replaces the session id with a new GUID.
        sessionId = Guid.NewGuid().ToString();

        var userContextTask = PrepareUserContext();
        var productUrlTask = PrepareProductUrls();
        // Both loads run at once; an exception from either one surfaces from this await.
        await Task.WhenAll(userContextTask, productUrlTask);
    }

    public async Task CompleteLogin(string userName, string token, UserKind userKind = Zenlaria.Lms.Api.Enumeration.UserKind.NotSpecified)
    {
        this.userName = userName;
        this.userKind = userKind;
        authenticationToken = token;
        // The fields are set before the JavaScript calls, so handlers of OnLoginChanged, which is
        // raised last, see the new login.
        await appJavascript.SetJwt(authenticationToken);
        await appJavascript.SetUsername(this.userName);
        await appJavascript.SetUserKind(userKind);
        await tracker.SetUserInformation(userKind.ToString(), this.userName);
        OnLoginChanged?.Invoke(this, EventArgs.Empty);
    }

    public async Task ClearLogin()
    {
        // Clearing sets empty strings rather than null, which still makes IsAuthenticated false.
        userName = string.Empty;
        authenticationToken = string.Empty;
        userKind = null;
        await appJavascript.SetJwt(authenticationToken);
        await appJavascript.SetUsername(userName);
        await appJavascript.SetUserKind(userKind);
        OnLoginChanged?.Invoke(this, EventArgs.Empty);
    }

    public void SetBiocatch(bool biocatchEnabled)
    {
        this.biocatchEnabled = biocatchEnabled;
    }

    public async Task SetBiocatchWupSessionId(string sessionId)
    {
        // Does nothing unless Biocatch was turned on through SetBiocatch.
        if (this.biocatchEnabled)
        {
            await this.js.InvokeVoidAsync("cdApi.setCustomerSessionId", sessionId);
        }
    }

    public void SetIovation(bool iovationEnabled)
    {
        this.iovationEnabled = iovationEnabled;
    }

    public void SetForceLanguage(string? forceLanguage)
    {
        // Only the exact string "English" enables it; null, "english" or any other value turns it
        // off, and listeners are notified either way.
        this.forceLanguage = (forceLanguage is not null && forceLanguage == "English");
        this.OnForceLanguageChanged?.Invoke(this, EventArgs.Empty);
    }

    public void LoadedScripts(TemplateScriptsHelper.ScriptLoadStatus status)
    {
        this.scriptsLoaded = status;
    }

    public void SetCustomer(CustomerProfile customer)
    {
        this.customer = customer;
    }

    private async Task PrepareUserContext()
    {
        // Overwrites the login fields with what the page has stored, so a login from an earlier
        // visit is restored.
        authenticationToken = await appJavascript.GetJwt();
        userName = await appJavascript.GetUsername();
        userKind = await appJavascript.GetUserKind();
        // User information goes to the tracker only when a user name is stored, using "cp" as the
        // kind when none is known.
        if (!string.IsNullOrEmpty(userName))
            await tracker.SetUserInformation(userKind?.ToString() ?? "cp", userName);
    }

    private async Task PrepareProductUrls()
    {
        var products = await productsProvider.GetProducts();
        // A null products result leaves any earlier related products in place.
        if (products is not null) this.relatedProducts = products;
    }
}
