/*
 * Fetches the customer portal's client configuration from the related-products API in a single GET
 * that is authenticated only by the API key from the SessionContext.
 */
using System;
using System.Threading.Tasks;
using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class LoanApplicationConfigurationProvider
{
    private readonly SessionContext sessionContext;

    public LoanApplicationConfigurationProvider(SessionContext sessionContext)
    {
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
    }


    public async Task<ClientConfigurationModel> GetClientConfiguration()
    {
        // The four segments join to api/customerportal/company/configuration, and neither a bearer
        // token nor a cancellation token is sent.
        return await sessionContext.RelatedProducts.ApiUrl
                            .WithHeader("x-api-key", sessionContext.ApiKey)
                            .AppendPathSegment($"api")
                            .AppendPathSegment($"customerportal")
                            .AppendPathSegment($"company")
                            .AppendPathSegment($"configuration")
                            .GetJsonAsync<ClientConfigurationModel>();

    }
}
