/*
 * Carries the section being entered and the section being left when the shared navigation context
 * changes its current section.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components;

public class SectionNavigationChangedEventArgs : EventArgs
{
    public SectionNavigationChangedEventArgs(ApplicationSectionType newSectionType, ApplicationSectionType oldSectionType)
    {
        this.NewSectionType = newSectionType;
        this.OldSelectionType = oldSectionType;
    }

    public ApplicationSectionType NewSectionType { get; private set; }

    /// <summary>
    /// Holds the section that was current before the change.
    /// </summary>
    public ApplicationSectionType OldSelectionType { get; private set; }
}
