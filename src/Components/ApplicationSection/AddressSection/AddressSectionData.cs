/*
 * Carries the values entered in the address section. The mapper converts it to and from the
 * primary address on the application, and the validator checks it against the section
 * configuration.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;

public class AddressSectionData
{
    public string LocalId { get; set; }
    public uint? AddressTypeId { get; set; }
    public string Address { get; set; }
    public string Address2 { get; set; }
    public string State { get; set; }
    public string City { get; set; }
    public string Zip { get; set; }
    public OwnershipType Ownership { get; set; }
    public decimal? MonthlyPayment { get; set; }
    public uint? LengthYears { get; set; }
    public uint? LengthMonths { get; set; }
    public string MortgageLandlordName { get; set; }
    public string MortgageLandlordPhone { get; set; }

    /// <summary>
    /// Starts as an empty array rather than null, and MapToSection also always sets it to empty.
    /// </summary>
    public uint[] SelectedConsentDocumentIds { get; set; } = Array.Empty<uint>();
}
