using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Shared.Api.Models.CardProcessing;
using Zenlaria.Shared.Api.Models.CardProcessing.OmniaPay;
using Zenlaria.Shared.Api.Models.CardProcessing.Repay;
using Zenlaria.Shared.Api.Models.CardProcessing.Tunl;
using Zenlaria.Shared.Api.Models.Company;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class CardProvider(SessionContext sessionContext)
{
    /// <summary>
    /// Every call in this class except the two Repay methods reads the base URL and keys from this
    /// context.
    /// </summary>
    private readonly SessionContext sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));

    /// <summary>
    /// Asks the backend which card processors the lender has configured. The call can be cancelled,
    /// unlike the later card calls in this class.
    /// </summary>
    public async Task<CreditCardProcessorSettingsResponse> GetCreditCardProcessorSettings(CancellationToken cancellation)
    {
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
            .AppendPathSegment("/api/CustomerPortal/Company/CreditCardProcessors/Settings")     
            .GetJsonAsync<CreditCardProcessorSettingsResponse>(cancellation);
    }

    /// <summary>
    /// Sends a request to get the repay checkout form ID.
    /// </summary>
    /// <param name="request">The request object containing necessary data.</param>
    /// <param name="url">The request API url.</param>
    /// <param name="authorizationToken">The request API authorization token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the response with the repay checkout form ID.</returns>
    public async Task<RepayCheckoutFormIdResponse> GetRepayCheckoutFormId(RepayCheckoutFormIdRequest request, string url, string authorizationToken)
    {
        // Calls the Repay endpoint directly at the caller-supplied URL, not through the backend
        // base URL. The BeforeCall hook swaps in a fresh request with no headers, so no app-wide
        // defaults such as the API key or bearer token reach the outside processor. The
        // Authorization header set below uses the "apptoken" scheme, not Bearer.
        return await url
            .ConfigureRequest(x => x.BeforeCall = call =>
            {
                call.Request = new FlurlRequest();
                call.Request.Headers.Clear();
            })
            .WithHeader("Authorization", "apptoken " + authorizationToken)
            .PostJsonAsync(request)
            .ReceiveJson<RepayCheckoutFormIdResponse>();
    }

    /// <summary>
    /// Sends a request to get the repay checkout form URL.
    /// </summary>
    /// <param name="request">The request object containing necessary data.</param>
    /// <param name="url">The request API url.</param>
    /// <param name="authorizationToken">The request API authorization token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the response with the repay checkout form URL.</returns>
    public async Task<RepayCheckoutFormUrlResponse> GetRepayCheckoutFormUrl(RepayCheckoutFormUrlRequest request, string url, string authorizationToken)
    {
        // Follows the same header isolation as GetRepayCheckoutFormId. Keep both hooks in step, or
        // backend credentials could leak to the processor.
        return await url
            .ConfigureRequest(x => x.BeforeCall = call =>
            {
                call.Request = new FlurlRequest();
                call.Request.Headers.Clear();
            })
            .WithHeader("Authorization", "apptoken " + authorizationToken)
            .PostJsonAsync(request)
            .ReceiveJson<RepayCheckoutFormUrlResponse>();
    }

    /// <summary>
    /// Sends a request to save a card's information.
    /// </summary>
    /// <param name="card">Card details to save.</param>
    /// <returns>A task representing the asynchronous operation with the card response.</returns>
    public async Task<CustomerCardResponse> SaveCard(CustomerCardRequest card)
    {
        // Saves the card through the backend rather than the processor, with both the API key and
        // the bearer token sent.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
            .AppendPathSegment("/api/CustomerPortal/Customer/Cards")
            .PostJsonAsync(card)
            .ReceiveJson<CustomerCardResponse>();
    }

    /// <summary>
    /// Retrieves the TUNL iframe URL.
    /// </summary>
    /// <param name="request">The request object containing necessary data.</param>
    /// <returns>A task representing the asynchronous operation, with a response containing the TUNL iframe URL.</returns>
    public async Task<TunlIframeUrlResponse> GetTunlIframeUrl(TunlApiRequest request)
    {
        // The backend produces the Tunl iframe URL, so the processor credentials stay on the
        // server side.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
            .AppendPathSegment("/api/CustomerPortal/Customer/Cards/GetTunlIframeUrl")
            .PostJsonAsync(request)
            .ReceiveJson<TunlIframeUrlResponse>();
    }

    /// <summary>
    /// Mirrors GetTunlIframeUrl for OmniaPay and uses the same authenticated backend route.
    /// </summary>
    public async Task<OmniaPayIframeUrlResponse> GetOmniaPayIframeUrl(OmniaPayApiRequest request)
    {
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
            .AppendPathSegment("/api/CustomerPortal/Customer/Cards/GetOmniaPayIframeUrl")
            .PostJsonAsync(request)
            .ReceiveJson<OmniaPayIframeUrlResponse>();
    }

    /// <summary>
    /// Passes the Finix token in the path and reads back a bare uint. The response body must be a
    /// JSON number; anything else fails to deserialize.
    /// </summary>
    public async Task<uint> TokenizeFinixCard(string tokenId)
    {
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
            .AppendPathSegment("/api/CustomerPortal/Customer/Cards/TokenizeFinixCard")
            .AppendPathSegment(tokenId)
            .GetJsonAsync<uint>();
    }
}
