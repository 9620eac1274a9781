/*
 * Triggers two server-side identity steps for a loan application. Each is a POST with an empty
 * body to api/customerIdentity/{applicationId}/ followed by an action segment,
 * verifyPotentialFraud or updateworkflow. Both requests carry the API key, a JSON accept header
 * and a bearer token from the SessionContext, and both read the reply as an
 * IdentityVerificationResult.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class IdentityVerifyProvider
{
    private readonly SessionContext sessionContext;

    public IdentityVerifyProvider(SessionContext sessionContext)
    {
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
    }

    public async Task<IdentityVerificationResult> VerifyPotentialFraud(Guid applicationId, CancellationToken cancellation)
    {
        // Flurl joins segments with a single slash, so the leading slash in /api/customerIdentity
        // does not double up after the base URL. The body is an empty StringContent, and only the
        // route identifies the application and the action.
        var response = await sessionContext
            .RelatedProducts.ApiUrl.WithHeader("x-api-key", sessionContext.ApiKey)
            .AppendPathSegment($"/api/customerIdentity")
            .AppendPathSegment(applicationId)
            .AppendPathSegment($"verifyPotentialFraud")
            .WithHeader("accept", "application/json")
            .WithHeader("Authorization", $"Bearer {sessionContext.AuthenticationToken}")
            .PostAsync(new StringContent(string.Empty), cancellation)
            .ReceiveJson<IdentityVerificationResult>();

        return response;
    }

    public async Task<IdentityVerificationResult> UpdateCustomerWorkflow(Guid applicationId, CancellationToken cancellation)
    {
        // This has the same request shape as VerifyPotentialFraud; only the final path segment
        // differs.
        var response = await sessionContext
            .RelatedProducts.ApiUrl.WithHeader("x-api-key", sessionContext.ApiKey)
            .AppendPathSegment($"/api/customerIdentity")
            .AppendPathSegment(applicationId)
            .AppendPathSegment($"updateworkflow")
            .WithHeader("accept", "application/json")
            .WithHeader("Authorization", $"Bearer {sessionContext.AuthenticationToken}")
            .PostAsync(new StringContent(string.Empty), cancellation)
            .ReceiveJson<IdentityVerificationResult>();

        return response;
    }
}
