/*
 * Holds the per-field settings, option lists and labels that the vehicle-property form is built
 * from. The mapper in this section fills one in a single pass, then copies the secure-loan field's
 * required and visible flags into the two plain booleans below.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;

public class VehiclePropertySectionConfiguration
{
    public string Title { get; set; }

    /// <summary>
    /// Set by the mapper from SecureLoanWithVehicle.IsRequired after that field is created; later
    /// changes to the field are not reflected here.
    /// </summary>
    public bool SecureLoanIsRequired { get; set; }

    /// <summary>
    /// Set from SecureLoanWithVehicle.IsVisible in the same step as SecureLoanIsRequired.
    /// </summary>
    public bool SecureLoanIsVisible { get; set; }

    public bool? SecureLoanValue { get; set; }

    public ApplicationField Vin { get; set; }

    public ApplicationField Year { get; set; }

    public ApplicationField Make { get; set; }

    public ApplicationField Model { get; set; }

    public ApplicationField Mileage { get; set; }

    public ApplicationField Exempt { get; set; }

    public ApplicationField AmountOwed { get; set; }

    public ApplicationOptionField<EnumOption<InsuranceCoverageType>> InsuranceCoverage { get; set; }

    public ApplicationOptionField<Item<bool>> SecureLoanWithVehicle { get; set; }

    public ApplicationOptionField<EnumOption<VehicleType>> VehicleType { get; set; }

    public ApplicationField Color { get; set; }

    public ApplicationField TitleNumber { get; set; }

    public ApplicationField TagNumber { get; set; }

    public ApplicationOptionField<State> TagStateId { get; set; }

    public string ConsentsTitle { get; set; }

    public ApplicationConsent[] ConsentDocuments { get; set; }

    public ApplicationField TagCounty { get; set; }

    public ApplicationField ImageUpload { get; set; }
}
