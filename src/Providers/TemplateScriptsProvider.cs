/*
 * Loads the customer portal's head script as text and posts updates to the portal's scripts
 * endpoint, both authenticated with the session API key.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;
public class TemplateScriptsProvider
{
    private readonly SessionContext sessionContext;

    public TemplateScriptsProvider(SessionContext sessionContext)
    {
        this.sessionContext = sessionContext
            ?? throw new ArgumentNullException(nameof(sessionContext));
    }

    public async Task<string?> GetTemplateScripts(CancellationToken cancellation)
    {
        // The script body is returned verbatim as a string, with no JSON parsing.
        return await this.sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", this.sessionContext.ApiKey)
            .AppendPathSegment("api/customerportal/Scripts/head.js")
            .GetStringAsync(cancellation);
    }

    public async Task<BiocatchGeneralResponse?> UpdateBiocatch(BiocatchGeneralRequest data, CancellationToken cancellation)
    {
        // Sends the given request as JSON and deserializes the reply into a
        // BiocatchGeneralResponse.
        return await this.sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", this.sessionContext.ApiKey)
            .AppendPathSegment("api/customerportal/scripts/update")
            .PostJsonAsync(data, cancellation)
            .ReceiveJson<BiocatchGeneralResponse>();
    }
}
