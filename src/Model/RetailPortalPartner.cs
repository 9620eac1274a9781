/*
 * Describes a retail portal partner: its company, address and contact details, tax, dealer and law
 * firm ids, type and class, logo, status, lead form choice and help link.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class RetailPortalPartner
{
    public uint Id { get; set; }

    public uint CompanyId { get; set; }
    public string CompanyName { get; set; }

    public string PartnerName { get; set; }
    public string Addr1 { get; set; }
    public string Addr2 { get; set; }
    public string City { get; set; }
    public uint StateId { get; set; }
    public string Zip { get; set; }
    public string Phone { get; set; }
    public string Fax { get; set; }
    public string Email { get; set; }
    public string PrimaryContact { get; set; }
    public string TaxId { get; set; }
    public uint TimeZoneId { get; set; }
    /// <summary>
    /// Nullable, so an unknown value stays distinct from false.
    /// </summary>
    public bool? IsOwner { get; set; }
    public uint TypeFlag { get; set; }
    public uint ClassId { get; set; }
    public int IdentifiedStoreId { get; set; }
    public string LenderDealerId { get; set; }
    public string LawFirmId { get; set; }
    public bool OverridesLocationDealerId { get; set; }
    public string LogoFileName { get; set; }
    /// <summary>
    /// Holds the logo as a data URL string, next to its file name.
    /// </summary>
    public string LogoDataUrl { get; set; }
    /// <summary>
    /// Nullable like IsOwner, so an unset status is not read as false.
    /// </summary>
    public bool? Status { get; set; }
    public bool UseLeadForm { get; set; }
    public string HelpLinkURL { get; set; }
    public string HelpLinkText { get; set; }
}
