/*
 * Forwards vehicle photo reads, uploads, thumbnail URL requests and status changes for one
 * application and vehicle to DocumentProvider. Results and cancellation tokens pass through
 * unchanged, with no state beyond the provider.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Shared.Api.Models.Document;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class DocumentService
{
    private readonly DocumentProvider _documentProvider;

    public DocumentService(DocumentProvider documentProvider)
    {
        _documentProvider = documentProvider;
    }

    public async Task<List<VehiclePhoto>> GetVehiclePhotos(Guid applicationId, uint vehicleId, CancellationToken cancellation = default)
    {
        return await _documentProvider.GetVehiclePhotos(applicationId, vehicleId, cancellation);
    }

    public async Task<int> PostVehiclePhoto(Guid applicationId, PostVehiclePhoto file, uint vehicleId, CancellationToken cancellation = default)
    {
        return await _documentProvider.PostVehiclePhoto(applicationId, file, vehicleId, cancellation);
    }

    /// <summary>
    /// Thumbnail URLs come back keyed by a uint, as the provider supplies them.
    /// </summary>
    public async Task<Dictionary<uint, string>> GetVehiclePhotoThumbnailsURLs(Guid applicationId, uint vehicleId, CancellationToken cancellation = default)
    {
        return await _documentProvider.GetVehiclePhotoThumbnailsURLs(applicationId, vehicleId, cancellation);
    }

    /// <summary>
    /// Toggles a photo's active flag and returns the provider's boolean outcome.
    /// </summary>
    public async Task<bool> UpdateVehiclePhotoStatus(Guid applicationId, uint vehiclePhotoId, bool isActive, CancellationToken cancellation = default)
    {
        return await _documentProvider.UpdateVehiclePhotoStatus(applicationId, vehiclePhotoId, isActive, cancellation);
    }
}
