namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The applicant's identification document, as the identification section enters it.
/// </summary>
public class IdentificationCardModel
{
    public string LocalId { get; set; }
    public uint? IdentificationTypeId { get; set; }
    public string Number { get; set; }
    public string Issuer { get; set; }
    public string IssuerStateAbbreviation { get; set; }
    public DateTime? IssueDate { get; set; }
    public DateTime? ExpirationDate { get; set; }
}
