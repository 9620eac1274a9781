namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;

/// <summary>
/// Form values for the general (personal details) section. MapToSection fills them from the
/// application and MapToApplication writes them back; the account, script and verification values
/// are used by the service, the scripts helper and the validator.
/// </summary>
public class GeneralSectionData
{
    public string ApplicantLocalId { get; set; }

    public string FirstName { get; set; }

    public string MiddleName { get; set; }

    public string LastName { get; set; }

    public string Suffix { get; set; }

    public string EmailAddress { get; set; }

    public string PrimaryPhoneLocalId { get; set; }

    public string PrimaryPhoneNumber { get; set; }

    public uint? PrimaryPhoneTypeId { get; set; }

    public bool IsPhoneNumberVerified { get; set; }

    public DateTime? BirthDate { get; set; }

    public string SSN { get; set; }

    public string ConfirmSSN { get; set; }

    public string SsnLast4 { get; set; }

    public uint? HeardAboutId { get; set; }

    public bool? IsMilitary { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }

    public string ConfirmPassword { get; set; }

    public string BiocatchSessionId { get; set; }

    public string IovationBlackbox { get; set; }

    public uint[] SelectedConsentDocumentIds { get; set; }
}
