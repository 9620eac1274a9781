using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Shared.Api.Models.LoanModel.AncillaryProducts;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

/// <summary>
/// Provides methods to interact with the AncillaryProducts API for managing ancillary products offers and product details.
/// </summary>
/// <param name="sessionContext">The session context containing API configuration and authentication details.</param>
public class AncillaryProductsProvider(SessionContext sessionContext)
{
    /// <summary>
    /// Fails at construction rather than at the first API call, so a missing session context shows
    /// up where the provider is created.
    /// </summary>
    private readonly SessionContext sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));

    /// <summary>
    /// Retrieves ancillary products offer details asynchronously.
    /// </summary>
    /// <param name="request">The request object containing data to retrieve the offer details.</param>
    /// <returns>
    /// A task representing the asynchronous operation. The task result contains the offer details returned by the API.
    /// </returns>
    /// <exception cref="FlurlHttpException">Thrown when the API call fails or returns an error response.</exception>
    /// <exception cref="TaskCanceledException">Thrown when the operation is canceled.</exception>
    public async Task<AncillaryProductsOfferResponse> GetOfferDetails(AncillaryProductsOfferRequest request)
    {
        // Sends the API key and the bearer token together, so the session must already hold an
        // authentication token. A failed status surfaces as a FlurlHttpException from the POST,
        // before any JSON is read.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithOAuthBearerToken(sessionContext.AuthenticationToken)
            .AppendPathSegment("api/loanmodel/ancillaryproducts/offer")
            .PostJsonAsync(request)
            .ReceiveJson<AncillaryProductsOfferResponse>();
    }

    /// <summary>
    /// Retrieves product details asynchronously.
    /// </summary>
    /// <param name="productId">The unique identifier of the product.</param>
    /// <param name="request">The request details</param>
    /// <returns>
    /// A task representing the asynchronous operation. The task result contains the product details returned by the API.
    /// </returns>
    /// <exception cref="FlurlHttpException">Thrown when the API call fails or returns an error response.</exception>
    public async Task<AncillaryProduct> GetProduct(uint productId, AncillaryProductRequest request)
    {
        // The product id goes into the path as its own segment, for example product 42 gives
        // ".../ancillaryproducts/42". It is a uint, so it can never be negative. The request body
        // still travels as JSON in a POST.
        return await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithOAuthBearerToken(sessionContext.AuthenticationToken)
            .AppendPathSegment("api/loanmodel/ancillaryproducts")
            .AppendPathSegment(productId)
            .PostJsonAsync(request)
            .ReceiveJson<AncillaryProduct>();
    }
}
