/*
 * ApplicationModel carries one of these in VehicleProperty and a list of them in
 * VehicleProperties.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// One of the borrower's vehicles, as the vehicle property section enters it.
/// </summary>
public class VehiclePropertyModel
{
    public string LocalId { get; set; }
    public string Vin { get; set; }
    /// <summary>
    /// Year is text rather than a number, so its type puts no range on it; Mileage, a uint?, cannot
    /// be negative.
    /// </summary>
    public string Year { get; set; }
    public string Make { get; set; }
    public string Model { get; set; }
    public uint? Mileage { get; set; }
    public bool? Exempt { get; set; }
    public decimal? AmountOwed { get; set; }
    public InsuranceCoverageType? InsuranceCoverageType { get; set; }
    public bool? SecureLoanWithVehicle { get; set; }
    public bool? NoLongerOwnThisVehicle { get; set; }
    public VehicleType? VehicleType { get; set; }
    public string Color { get; set; }
    public string TitleNumber { get; set; }
    public string TagNumber { get; set; }
    public uint? TagStateId { get; set; }
    public string TagCounty { get; set; }
    public uint? CustomerVehicleId { get; set; }
    /// <summary>
    /// Consent document ids chosen for this vehicle; null until something sets them.
    /// </summary>
    public uint[] SelectedConsentDocumentIds { get; set; }
}
