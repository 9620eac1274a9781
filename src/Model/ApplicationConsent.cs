/*
 * Describes one consent document offered to the applicant, with its link and required flag.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationConsent
{
    public uint DocumentId { get; set; }

    public string Title { get; set; }

    public bool IsRequired { get; set; }

    public string Url { get; set; }
}
