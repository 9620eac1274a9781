namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// One of an applicant's phone numbers; the general section writes only the primary one.
/// </summary>
public class PhoneNumberModel
{
    public string LocalId { get; set; }
    public bool IsPrimary { get; set; }
    public bool IsVerified { get; set; }
    public string Number { get; set; }
    public uint? TypeId { get; set; }
}
