/*
 * Describes one form field whose visibility drives both derived flags, so a Required field is also
 * visible while a Hidden field is neither.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationField
{
    public string Label { get; set; }

    public ApplicationFieldType FieldType { get; set; }

    public ApplicationFieldVisibility Visibility { get; set; }

    public bool IsVisible
    {
        get { return Visibility != ApplicationFieldVisibility.Hidden; }
    }

    public bool IsRequired
    {
        get { return Visibility == ApplicationFieldVisibility.Required; }
    }
}
