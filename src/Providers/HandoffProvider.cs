/*
 * Implements IHandoffProvider by calling the related-products authentication API. One call creates
 * a prepared handoff for a target domain and page, and the other reads a handoff back by its
 * token. Both send the session's API key, but only the create call also sends the bearer token.
 */
using Flurl.Http;
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.App.Components.Models;
using Zenlaria.App.Components.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Shared.Api.Models;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class HandoffProvider : IHandoffProvider
{
    private readonly SessionContext sessionContext;

    public HandoffProvider(SessionContext sessionContext)
    {
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
    }

    public async Task<HandoffModel?> GetHandoff(string token, CancellationToken cancellation)
    {
        // No bearer token is attached here; the API key and the token carried in the path are all
        // this request sends.
        var response = await sessionContext
            .RelatedProducts.ApiUrl.WithHeader("x-api-key", sessionContext.ApiKey)
            .AppendPathSegment("api/authenticate/handoff")
            .AppendPathSegment(token)
            .GetJsonAsync<HandoffModel>(cancellation);

        return response;
    }

    public async Task<PreparedHandoffRequest> CreateHandOff(string targetDomain, string targetPage, CancellationToken cancellation)
    {
        // The anonymous object's property names become the JSON field names, so renaming them
        // changes the request body the server receives.
        var payload = new { ExpectedReferrerAuthority = targetDomain, TargetRelativePage = targetPage };
        var response = await sessionContext.RelatedProducts.ApiUrl
                                                        .WithHeader("x-api-key", sessionContext.ApiKey)
                                                        .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                                                        .AppendPathSegment($"api/authenticate/handoff/create")
                                                        .PostJsonAsync(payload, cancellation)
                                                        .ReceiveJson<PreparedHandoffRequest>();
        return response;
    }

}
