/*
 * Carries the values a user enters for one vehicle in the form. Most answers are nullable or
 * string fields, so an unanswered question stays distinct from an answer. The mapper copies these
 * values to and from the application's vehicle models.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;

public class VehiclePropertySectionData
{
    public string LocalId { get; set; }

    public string Title { get; set; }

    public string Vin { get; set; }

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

    public Guid TempId { get; set; }

    public string TagCounty { get; set; }

    public uint? CustomerVehicleId { get; set; }

    public bool? Active { get; set; }

    public bool? IsUserdInAnotherLoan { get; set; }

    public int VehicleImageCount { get; set; }

    /// <summary>
    /// MemberwiseClone is shallow: the copy gets its own scalar and string fields but shares the
    /// SelectedConsentDocumentIds array with the original, so changing that array's elements
    /// affects both.
    /// </summary>
    public VehiclePropertySectionData Clone()
    {
        return MemberwiseClone() as VehiclePropertySectionData;
    }
    public string EstimatedValue { get; set; }

    public string EstimatedValueSource { get; set; }

    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    public uint[] SelectedConsentDocumentIds { get; set; } = [];
}
