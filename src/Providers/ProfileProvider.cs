/*
 * Wraps the customer-portal HTTP API for account work: checking a username, registering a customer
 * against a loan application, logging in, and reading the signed-in customer's profile and
 * documents. Every request builds its URL from the session's API base address and sends the
 * session API key. Registration and the two profile reads also send the session's
 * AuthenticationToken as a bearer token, so that token must already be set in the shared
 * SessionContext. Login returns the AuthenticationResponse to the caller and stores nothing in the
 * session.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.App.Components.Providers;
using Zenlaria.Shared.Api.Models.CustomerPortal.Authentication;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class ProfileProvider : IProfileProvider
{
    private readonly SessionContext sessionContext;

    /// <summary>
    /// Rejects a null context at construction so that later calls do not fail on first use.
    /// </summary>
    public ProfileProvider(SessionContext sessionContext)
    {
        this.sessionContext = sessionContext
            ?? throw new ArgumentNullException(nameof(sessionContext));
    }

    public async Task<bool> IsUsernameAvailable(string username, CancellationToken cancellation)
    {
        // Builds {ApiUrl}/api/CustomerPortal/Customer/UserName/{username}/IsValidAndAvailable and
        // parses the response body as a JSON boolean.
        return await this.sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", this.sessionContext.ApiKey)
            .AppendPathSegment("/api/CustomerPortal/Customer/UserName")
            .AppendPathSegment(username)
            .AppendPathSegment("IsValidAndAvailable")
            .GetJsonAsync<bool>(cancellation);
    }

    public async Task<string?> Register(
        Guid applicationId,
        string userName,
        string password,
        CancellationToken cancellation)
    {
        // Serialized as a JSON object with the two fields userName and password.
        var data = new { userName, password };
        // Flurl joins segments with single slashes, so the result is
        // .../api/application/{applicationId}/customer/register; the reply body is returned as raw
        // text, not parsed.
        return await this.sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", this.sessionContext.ApiKey)
            .WithHeader("Authorization", "Bearer " + this.sessionContext.AuthenticationToken)
            .AppendPathSegment("/api/application/")
            .AppendPathSegment(applicationId)
            .AppendPathSegment("customer/register")
            .PostJsonAsync(data, cancellation)
            .ReceiveString();
    }

    public async Task<AuthenticationResponse?> Login(string userName, string password, CancellationToken cancellation)
    {
        var data = new { userName, password };
        // Only the API key is sent here, with no bearer header, since this call obtains the
        // authentication response.
        return await this.sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", this.sessionContext.ApiKey)
            .AppendPathSegment("/api/customerportal/authenticate")
            .PostJsonAsync(data, cancellation)
            .ReceiveJson<AuthenticationResponse>();
    }

    public async Task<CustomerProfile?> GetCustomerProfile()
    {
        // Takes no CancellationToken, so the caller cannot cancel this request.
        return await this.sessionContext.RelatedProducts.ApiUrl
           .WithHeader("x-api-key", this.sessionContext.ApiKey)
           .WithHeader("Authorization", "Bearer " + this.sessionContext.AuthenticationToken)
           .AppendPathSegment("/api/customerportal/customer/profile")
           .GetJsonAsync<CustomerProfile>();
    }

    public async Task<List<CustomerDocument>?> GetCustomerProfileDocuments()
    {
        // Also uncancellable; the body is deserialized into a list of CustomerDocument.
        return await this.sessionContext.RelatedProducts.ApiUrl
           .WithHeader("x-api-key", this.sessionContext.ApiKey)
           .WithHeader("Authorization", "Bearer " + this.sessionContext.AuthenticationToken)
           .AppendPathSegment("/api/customerportal/customer/documents")
           .GetJsonAsync<List<CustomerDocument>?>();
    }
}
