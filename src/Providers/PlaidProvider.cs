using Flurl.Http;
using Microsoft.AspNetCore.WebUtilities;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application.ExternalBanking.Plaid;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers
{
    /// <summary>
    /// Plaid provider.
    /// </summary>
    public class PlaidProvider
    {
        private readonly SessionContext sessionContext;

        /// <summary>
        /// plaid provider constructor.
        /// </summary>
        /// <param name="sessionContext"></param>
        public PlaidProvider(SessionContext sessionContext)
        {
            this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        /// <summary>
        /// Gets link token fromt the product the user is accessing.
        /// </summary>
        /// <param name="cancellation">The cancellation token.</param>
        /// <returns></returns>
        public async Task<LinkTokenCreateResponse> CreateLinkToken(CancellationToken cancellation)
        {
            // The cancellation token is posted as the JSON body here, and no token is passed to
            // the HTTP call itself, so cancelling does not abort the request.
            var request = sessionContext.RelatedProducts.ApiUrl
                        .WithHeader("x-api-key", sessionContext.ApiKey)
                        .AppendPathSegment($"api/plaid/LinkToken")
                        .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                        .PostJsonAsync(cancellation);
            return await request.ReceiveJson<LinkTokenCreateResponse>();
        }

        /// <summary>
        /// Saves the accessToken on the product the user is accessing.
        /// </summary>
        /// <param name="cancellation">The cancellation token.</param>
        /// <param name="publicToken">The publicToken is the accessToken.</param>
        /// <returns></returns>
        public async Task<bool> SavePublicToken(string publicToken, CancellationToken cancellation)
        {            
            // The public token is posted as a bare JSON string body, so the back-end receives it
            // quoted.
            var request = sessionContext.RelatedProducts.ApiUrl
                        .WithHeader("x-api-key", sessionContext.ApiKey)
                        .AppendPathSegment($"api/plaid/token")
                        .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                        .PostJsonAsync(publicToken, cancellation);
            return await request.ReceiveJson<bool>();
        }
        
        /// <summary>
        /// Verify's AccessToken in LMSProvider.
        /// </summary>
        /// <param name="cancellation">The cancellation token.</param>
        /// <returns></returns>
        public async Task<bool> VerifyAccessToken(CancellationToken cancellation)
        {
            // As with link token creation, the cancellation token goes in as the body rather than
            // controlling the request.
            var request = sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment($"api/plaid/VerifyAccessToken")
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .PostJsonAsync(cancellation);
            return await request.ReceiveJson<bool>();
        }
    }
}
