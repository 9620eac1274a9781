/*
 * Configures one field by type and visibility, with a list of unsigned option ids.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationFieldConfiguration
{
    public ApplicationFieldType Field { get; set; }

    public ApplicationFieldVisibility FieldVisibility { get; set; }

    public uint[] FieldOptions { get; set; }
}
