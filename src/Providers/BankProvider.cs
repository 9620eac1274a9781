using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Shared.Api.Models.Bank;
using Zenlaria.Shared.Api.Models.Bank.OmniaPay;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class BankProvider(SessionContext sessionContext)
{
    /// <summary>
    /// Throws at construction, so every method below can dereference the session context without a
    /// null check.
    /// </summary>
    private readonly SessionContext sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));

    /// <summary>
    /// Retrieves the bank name asynchronously using the specified routing number and cancellation token.
    /// </summary>
    /// <param name="routingNumber">The routing number of the bank.</param>
    /// <param name="cancellation">A <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the name of the bank.</returns>
    public async Task<string> GetBankName(string routingNumber, CancellationToken cancellation)
    {
        // Sends no Authorization header, so this lookup works before the borrower signs in. The
        // routing number becomes a path segment, so an empty or null value changes the URL shape
        // instead of failing locally.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .AppendPathSegment("api/customerportal/customer/banks")
            .AppendPathSegment(routingNumber)
            .AppendPathSegment("name")
            .GetJsonAsync<string>(cancellation);
    }

    public async Task<OmniaPayBankInfo> GetOmniaPayBankInfo()
    {
        // Builds the bearer header by hand. When AuthenticationToken is null or empty, the header
        // still goes out as "Bearer " with nothing after it.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
            .AppendPathSegment("api/customerportal/customer/banks/GetOmniaPayBankInfo")
            .GetJsonAsync<OmniaPayBankInfo>();
    }

    /// <summary>
    /// Retrieves the Bank details for a given token ID.
    /// </summary>
    /// <param name="tokenId">The token ID used to make the request.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the Bank details response.</returns>
    public async Task<BankTokenResponse> TokenizeFinixBank(string tokenId)
    { 
        // The leading slash on this segment and the mixed casing differ from the other paths in
        // this class. Flurl joins the segments with single slashes, so the two forms resolve
        // alike.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
            .AppendPathSegment("/api/CustomerPortal/Customer/Banks/TokenizeFinixBank")
            .AppendPathSegment(tokenId)
            .GetJsonAsync<BankTokenResponse>();
    }

}
