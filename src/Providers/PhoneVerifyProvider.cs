/*
 * Sends the two steps of phone verification. BeginVerification posts its request to
 * api/Communication/RequestPinByText, and ConfirmVerification posts the confirmation to
 * api/Communication/VerifyPin; each decodes a PhoneVerifyResponse. Unlike the offer requests, both
 * carry only the session's API key, with no Authorization header.
 */
using Flurl.Http;
using System.Net.Http.Json;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers
{
    /// <summary>
    /// Providers for phone verification.
    /// </summary>
    public class PhoneVerifyProvider
    {
        private readonly SessionContext sessionContext;

        /// <summary>
        /// phone Verify provider constructor.
        /// </summary>
        /// <param name="sessionContext"></param>
        public PhoneVerifyProvider(SessionContext sessionContext)
        {
            // Checked here so that a null session fails at construction, since both requests read
            // their URL and key from it.
            this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        /// <summary>
        /// Begin verification.
        /// </summary>
        /// <returns></returns>
        public async Task<PhoneVerifyResponse> BeginVerification(PhoneVerifyRequest request, CancellationToken cancellation)
        {
            // The caller's token cancels the send. A non-success status throws a
            // FlurlHttpException instead of returning a response.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment($"api/Communication/RequestPinByText")
                .PostJsonAsync(request, cancellation)
                .ReceiveJson<PhoneVerifyResponse>(); ;
        }

        /// <summary>
        /// Confirm verification.
        /// </summary>
        /// <returns></returns>
        public async Task<PhoneVerifyResponse> ConfirmVerification(PhoneConfirmationRequest request, CancellationToken cancellation)
        {
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment($"api/Communication/VerifyPin")
                .PostJsonAsync(request, cancellation)
                .ReceiveJson<PhoneVerifyResponse>(); ;
        }
    }
}
