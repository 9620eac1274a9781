/*
 * Pairs a section type with a flag for cancelling navigation.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationSectionDetails
{
    public ApplicationSectionType ApplicationSectionType { get; set; }
    public bool CancelNavigation { get; set; }
}
