/*
 * One configured consent document template, with its title, required flag, download token and
 * culture name.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationConsentDocumentConfigurationModel
{
    public uint DocumentTemplateId { get; set; }

    public string Title { get; set; }

    public bool IsRequired { get; set; }

    public string DownloadToken { get; set; }

    public string CultureName { get; set; }
}
