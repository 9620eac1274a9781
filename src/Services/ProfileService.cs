/*
 * Gathers session state, browser script calls and system flags behind one interface, and forwards
 * customer search and password recovery requests to the remote API. Each HTTP call starts from the
 * session's RelatedProducts.ApiUrl, appends a fixed path and often a token segment, then sends or
 * receives JSON through Flurl. Culture changes go through the browser script and then reload the
 * page. Login changes reach listeners through OnLoginChanged, raised only when a caller invokes
 * NotifyLoginChanged.
 */
using Flurl;
using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Shared.Api.Models.CustomerPortal.PasswordRecovery;
using Zenlaria.App.Components.Models;
using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;

namespace Zenlaria.Lms.App.LoanApplication.UI.Services;

public class ProfileService : IProfileService
{
    private readonly SessionContext sessionContext;
    private readonly AppJavascript appJavascript;
    private readonly SystemProvider systemProvider;

    public event EventHandler<EventArgs>? OnForceLanguageChanged;
    public event EventHandler<EventArgs>? OnLoginChanged;

    /// <summary>
    /// Every dependency is required: a null argument throws ArgumentNullException here, so the
    /// members below use the fields without null checks.
    /// </summary>
    public ProfileService(SessionContext sessionContext, AppJavascript appJavascript, SystemProvider systemProvider)
    {
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        this.appJavascript = appJavascript ?? throw new ArgumentNullException(nameof(appJavascript));
        this.systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
    }
    
    public bool IsAuthenticated()
    {
        return this.sessionContext.IsAuthenticated;
    }

    /// <summary>
    /// The reload runs only after SetCulture completes, so the culture call has finished before the
    /// page starts over.
    /// </summary>
    public async Task SetCulture(string name)
    {
        await this.appJavascript.SetCulture(name);
        await this.appJavascript.ReloadPage();
    }

    public async Task<string> GetForceLanguage()
    {
        return await this.appJavascript.GetForceLanguage();
    }

    public async Task<string>  GetCustomerPortalProductUrl()
    {
        //Get blazor flag here
        var useBlazor = await GetFeatureFlag(Zenlaria.Lms.Api.Enumeration.SystemFlag.NewCustomerPortal);
        // The flag is fetched on every call, so each call costs a provider round trip; true picks
        // the Blazor portal URL, false the other portal URL.
        if (useBlazor)
        {
            return sessionContext.RelatedProducts.BlazorCustomerPortalUrl;
        }
        return sessionContext.RelatedProducts.CustomerPortalUrl;
    }

    public bool ForceLanguage()
    {
        return this.sessionContext.ForceLanguage;
    }

    public void NotifyLoginChanged()
    {
        // Subscribers run synchronously with this service as sender; when nothing has subscribed,
        // the null-conditional makes this a no-op.
        this.OnLoginChanged?.Invoke(this, new EventArgs());
    }
    public void SetCustomer(CustomerProfile customer)
    {
        this.sessionContext.SetCustomer(customer);
    }

    public async Task LogOut()
    {
        await this.sessionContext.ClearLogin();
    }

    public async Task<bool> GetFeatureFlag(int featureFlagType)
    {
        return await this.systemProvider.GetFeatureFlag(featureFlagType);
    }
    
    public async Task<List<CustomerRegistration>> GetCustomerSearch(CustomerSearchRequest custRequest, CancellationToken cancellationToken)
    {
        // The request object is posted as the JSON body and the reply is read as a JSON array of
        // registrations.
        return await sessionContext.RelatedProducts.ApiUrl
            .AppendPathSegment("/api/customerportal/customer/search")
            .PostJsonAsync(custRequest, cancellationToken)
            .ReceiveJson<List<CustomerRegistration>>();
    }

    public async Task<string> GetPasswordResetCustomerSearch(string userNameOrEmail, CancellationToken cancellationToken)
    {
        // The bare string is sent as a JSON string body, and the reply must also be a JSON string.
        return await sessionContext.RelatedProducts.ApiUrl
            .AppendPathSegment("/api/customerportal/passwordreset/search")
            .PostJsonAsync(userNameOrEmail, cancellationToken)
            .ReceiveJson<string>();
    }
    
    public async Task<PasswordRecoveryOptionsResponseModel> GetPasswordRecoveryOptions(string token, CancellationToken cancellationToken)
    {
        // The token becomes the last path segment, so token abc requests .../RecoveryOptions/abc
        // with GET.
        return await sessionContext.RelatedProducts.ApiUrl
            .AppendPathSegment("/api/CustomerPortal/PasswordReset/RecoveryOptions/")
            .AppendPathSegment(token)
            .GetJsonAsync<PasswordRecoveryOptionsResponseModel>(cancellationToken);
    }

    public async Task<PasswordResetTextAttempt> SendResetTextMessage(string resetToken)
    {
        // The reset token goes both in the path and as the JSON body; no cancellation token is
        // passed, so callers cannot abort this request.
        return await sessionContext.RelatedProducts.ApiUrl
            .AppendPathSegment("/api/CustomerPortal/PasswordReset/SendResetText/")
            .AppendPathSegment(resetToken)
            .PostJsonAsync(resetToken)
            .ReceiveJson<PasswordResetTextAttempt>();
    }

    public async Task<PasswordRecoveryEmail> SendResetEmail(string resetToken, string verificationPageUrl, string isSpanish)
    {
        // The token and the isSpanish string become consecutive path segments, so token t1 with
        // isSpanish "true" posts to .../SendResetEmail/t1/true.
        return await sessionContext.RelatedProducts.ApiUrl
            .AppendPathSegment("/api/CustomerPortal/PasswordReset/SendResetEmail/")
            .AppendPathSegment($"{resetToken}/")
            .AppendPathSegment(isSpanish)
            .PostJsonAsync(resetToken)
            .ReceiveJson<PasswordRecoveryEmail>();
    }

    public async Task<PasswordRecoveryEmailResetVerifyResponseModel> VerifyResetEmail(string emailToken, CancellationToken cancellationToken)
    {
        return await sessionContext.RelatedProducts.ApiUrl
            .AppendPathSegment("/api/CustomerPortal/PasswordReset/VerifyResetEmail/")
            .AppendPathSegment(emailToken)
            .GetJsonAsync<PasswordRecoveryEmailResetVerifyResponseModel>(cancellationToken);
    }

    public async Task<MobileProfilePasswordResetModel> GetMobileProfile(string guid, CancellationToken cancellationToken)
    {
        // The guid string is appended as the final path segment of a GET request.
        return await sessionContext.RelatedProducts.ApiUrl
            .AppendPathSegment("/api/CustomerPortal/PasswordReset/GetMobileProfile/")
            .AppendPathSegment(guid)
            .GetJsonAsync<MobileProfilePasswordResetModel>(cancellationToken);
    }
}
