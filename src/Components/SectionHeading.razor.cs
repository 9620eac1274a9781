/*
 * Supplies a section heading with its title, its position text and whether that section is the
 * active one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components;

public partial class SectionHeading : ComponentBase
{
    [Parameter]
    public string Title { get; set; }

    /// <summary>
    /// Taken as text, which matches the one-based string or the empty string that GetSectionIndex
    /// returns.
    /// </summary>
    [Parameter]
    public string Index { get; set; }

    [Parameter]
    public bool IsActive { get; set; }
}
