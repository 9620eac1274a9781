namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

/// <summary>
/// Values match ApplicationSectionType.General and PreQualification, so a cast between the two
/// enums keeps the meaning.
/// </summary>
public enum ApplicationStartSection
{
    General = 1,
    PreQualification = 12
}
