using Flurl.Http;
using Newtonsoft.Json.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Core;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class CompanyConfigurationProvider(SessionContext sessionContext)
{
    /// <summary>
    /// Fails fast on a null context, because every call below reads its URL and API key from it.
    /// </summary>
    private readonly SessionContext sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));

    /// <summary>
    /// Gets the company configuration asynchronously.
    /// </summary>
    /// <param name="cancellation">A <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the company configuration as a string.</returns>
    public async Task<string> GetCompanyConfiguration(CancellationToken cancellation)
    {
        // Returns the raw response body without parsing it.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .AppendPathSegment("api")
            .AppendPathSegment("company")
            .AppendPathSegment("configuration")
            .GetStringAsync(cancellation);
    }

    /// <summary>
    /// Gets the company configuration support (phone, email, and link) asynchronously.
    /// <br />
    /// **NOTE**: This endpoint is Anonymous
    /// </summary>
    /// <param name="cancellation">A <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the company configuration as a Tuple object (item1, item2, item3).</returns>
    public async Task<(string Phone, string Email, string Url)> GetCompanySupportConfiguration(Guid applicationPublicKey, CancellationToken cancellation)
    {
        // The catch only rethrows, so an HTTP failure reaches the caller unchanged. It is there to
        // mark which exception type to expect.
        try
        {
            // Sends no bearer token. The application public key identifies the lender instead, for
            // example ".../support/{guid}/all".
            var response = await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("api")
                .AppendPathSegment("company")
                .AppendPathSegment("configuration")
                .AppendPathSegment("support")
                .AppendPathSegment(applicationPublicKey.ToString())
                .AppendPathSegment("all")
                .GetAsync(cancellation)
                .ReceiveJson<JObject>();

            // Missing fields and a null body both map to an empty string, so the caller never
            // receives null. If the server omits item2, the result is (item1, "", item3).
            var item1 = response?.Value<string>("item1") ?? string.Empty;
            var item2 = response?.Value<string>("item2") ?? string.Empty;
            var item3 = response?.Value<string>("item3") ?? string.Empty;

            return new(item1, item2, item3);
        }
        catch(FlurlHttpException)
        {
            throw;
        }
    }

    /// <summary>
    /// Gets the company configuration support (phone, email, and link) asynchronously.
    /// <br />
    /// **NOTE**: This endpoint requires authentication
    /// </summary>
    /// <param name="cancellation">A <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the company configuration as a Tuple object (item1, item2, item3).</returns>
    public async Task<(string item1, string item2, string item3)> GetCompanySupportConfiguration(CancellationToken cancellation)
    {
        try
        {
            // Authenticated variant. It uses the same path as the anonymous overload minus the key
            // and the "all" segments, so the server resolves the lender from the token.
            var response = await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment("api")
                .AppendPathSegment("company")
                .AppendPathSegment("configuration")
                .AppendPathSegment("support")
                .GetAsync(cancellation)
                .ReceiveJson<JObject>();

            // Applies the same empty-string defaults as the anonymous overload, so both overloads
            // give callers identical null handling.
            var item1 = response?.Value<string>("item1") ?? string.Empty;
            var item2 = response?.Value<string>("item2") ?? string.Empty;
            var item3 = response?.Value<string>("item3") ?? string.Empty;

            return new(item1, item2, item3);
        }
        catch(FlurlHttpException)
        {
            throw;
        }
    }
}
