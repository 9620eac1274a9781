/*
 * Groups configured consent documents under a heading for one application section.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationIntegratedConsentConfigurationModel
{
    public string Heading { get; set; }

    public ApplicationConsentDocumentConfigurationModel[] Documents { get; set; }

    public ApplicationSectionType Section { get; set; }
}
