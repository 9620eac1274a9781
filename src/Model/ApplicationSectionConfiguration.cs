/*
 * Configures one application section with its type, visibility and per-field configurations.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationSectionConfiguration
{
    public ApplicationSectionType Section { get; set; }

    public bool IsVisible { get; set; }

    public ApplicationFieldConfiguration[] FieldConfigurations { get; set; }
}
