/*
 * Carries one applicant address with housing payment, time at the address and landlord contact as
 * plain properties, without validation or change tracking.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

public class AddressModel
{
    public string LocalId { get; set; }
    
    public uint? TypeId { get; set; }

    public string StreetAddress { get; set; }

    public string StreetAddress2 { get; set; }

    public string City { get; set; }

    public string StateAbbreviation { get; set; }

    public string Zip { get; set; }

    public OwnershipType? Ownership { get; set; }

    public decimal? MonthlyPayment { get; set; }

    public uint? YearsAt { get; set; }

    public uint? MonthsAt { get; set; }

    public string LandlordName { get; set; }

    public string LandlordPhone { get; set; }
    
    /// <summary>
    /// Unlike the nullable fields above, an IsPrimary that was never set reads as false.
    /// </summary>
    public bool IsPrimary { get; set; }
}
