/*
 * Holds a pre-qualification application: its id, which starts as Guid.Empty, an optional forced
 * language that starts null, the section's data and configuration, and a localized consent title.
 */
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class PreQualApplication
{
    public Guid ApplicationId { get; set; } = Guid.Empty;

    public string ForceLanguage { get; set; } = null;  
    
    public LoanApplicationSection<PreQualSectionData, PreQualSectionConfiguration> PreQualificationSection { get; set; }
    
    public LocalizedString ConsentSectionTitle { get; set; }

}
