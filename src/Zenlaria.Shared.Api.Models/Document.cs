namespace Zenlaria.Shared.Api.Models.Document;

/// <summary>
/// A stored photo of a vehicle.
/// </summary>
public class VehiclePhoto
{
    public uint Id { get; set; }
    public string FullFile { get; set; }
    public bool IsActive { get; set; }
    public DateTime CreatedDate { get; set; }
}

/// <summary>
/// A vehicle photo to upload, with its bytes.
/// </summary>
public class PostVehiclePhoto
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Extension { get; set; }
    public byte[] Stream { get; set; }
}
