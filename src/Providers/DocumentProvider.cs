/*
 * Reads and changes vehicle photo records attached to a loan application through the
 * related-products API. Each call builds its URL from the SessionContext base URL, sends the API
 * key header plus a bearer token, and routes under api/application/{applicationId}/documents.
 * Listing photos and posting a new photo share one route and differ only in HTTP verb, with the
 * vehicle id appended as its own path segment; status changes and thumbnail lookups use their own
 * routes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Shared.Api.Models.Document;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class DocumentProvider
{
    /// <summary>
    /// Supplies the base URL, API key and token read by each request.
    /// </summary>
    private readonly SessionContext sessionContext;

    public DocumentProvider(SessionContext sessionContext)
    {
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
    }

    public async Task<List<VehiclePhoto>> GetVehiclePhotos(Guid applicationId, uint vehicleId, CancellationToken cancellation = default)
    {
        // The vehicle id is appended as a separate segment, giving
        // .../documents/VehiclePhotos/{vehicleId}.
        var response = await sessionContext.RelatedProducts.ApiUrl
                                                        .WithHeader("x-api-key", sessionContext.ApiKey)
                                                        .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                                                        .AppendPathSegment($"api/application/{applicationId}/documents/VehiclePhotos")
                                                        .AppendPathSegment(vehicleId)
                                                        .GetJsonAsync<List<VehiclePhoto>>(cancellation);
        return response;
    }

    public async Task<int> PostVehiclePhoto(Guid applicationId, PostVehiclePhoto file, uint vehicleId, CancellationToken cancellation = default)
    {
        // The Authorization header is set by hand instead of through WithOAuthBearerToken; both
        // produce "Bearer " followed by the token.
        var response = await sessionContext.RelatedProducts.ApiUrl
                                                        .WithHeader("x-api-key", sessionContext.ApiKey)
                                                        .WithHeader("Authorization", $"Bearer {sessionContext.AuthenticationToken}")
                                                        .AppendPathSegment($"api/application/{applicationId}/documents/VehiclePhotos")
                                                        .AppendPathSegment(vehicleId)
                                                        .PostJsonAsync(file, cancellation);
        // Only the numeric HTTP status code is returned; the response body is never read.
        return response.StatusCode;
    }

    public async Task<bool> UpdateVehiclePhotoStatus(Guid applicationId, uint vehiclePhotoId, bool isActive, CancellationToken cancellation = default)
    {
        // Both values are interpolated into the path, and a bool formats as True or False, so
        // deactivating photo 15 posts to .../UpdateVehiclePhotoStatus/15/False. PostAsync(null)
        // sends no body, and the JSON reply is read as the bool result.
        var response = await sessionContext.RelatedProducts.ApiUrl
                                                    .WithHeader("x-api-key", sessionContext.ApiKey)
                                                    .WithHeader("Authorization", $"Bearer {sessionContext.AuthenticationToken}")
                                                    .AppendPathSegment($"api/application/{applicationId}/documents/UpdateVehiclePhotoStatus/{vehiclePhotoId}/{isActive}")
                                                    .PostAsync(null, cancellation)
                                                    .ReceiveJson<bool>();
        return response;
    }

    public async Task<Dictionary<uint, string>?> GetVehiclePhotoThumbnailsURLs(Guid applicationId, uint vehicleId, CancellationToken cancellation = default)
    {
        // The reply is a JSON object read as a dictionary from uint keys to strings, with the keys
        // parsed from the JSON property names.
        var response = await sessionContext.RelatedProducts.ApiUrl
            .WithHeader("x-api-key", sessionContext.ApiKey)
            .WithOAuthBearerToken(sessionContext.AuthenticationToken)
            .AppendPathSegment($"api/application/{applicationId}/documents/VehiclePhotos/thumbnails")
            .AppendPathSegment(vehicleId)
            .GetJsonAsync<Dictionary<uint, string>>(cancellation);
        return response;
    }
}
