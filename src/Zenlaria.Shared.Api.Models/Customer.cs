namespace Zenlaria.Shared.Api.Models.Customer;

/// <summary>
/// A vehicle on the customer's record; VehicleType is a one-letter code (p, m, t, r, c, b).
/// </summary>
public class CustomerVehicle
{
    public uint Id { get; set; }
    public int? VehicleYear { get; set; }
    public string VehicleMake { get; set; }
    public string VehicleModel { get; set; }
    public string VehicleVin { get; set; }
    public string VehicleColor { get; set; }
    public string VehicleTagCounty { get; set; }
    public string VehicleTagNum { get; set; }
    public uint? VehicleTagStateId { get; set; }
    public string VehicleTitleNum { get; set; }
    public string VehicleType { get; set; }
    public decimal? AmountOwed { get; set; }
    public int? InsuranceType { get; set; }
    public string Mileage { get; set; }
    public bool? IsMileageExempt { get; set; }
    public bool? Active { get; set; }
}
