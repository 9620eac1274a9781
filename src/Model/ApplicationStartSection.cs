namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

/// <summary>
/// Values match ApplicationSectionType.General and PreQualification, so a cast between the two
/// enums keeps the meaning. Default and Prequal are aliases declared after the names they stand
/// for, so Enum.GetName still gives General and PreQualification (Navigation uses the name as the
/// section fragment).
/// </summary>
public enum ApplicationStartSection
{
    General = 1,
    PreQualification = 12,
    Default = General,
    Prequal = PreQualification
}
