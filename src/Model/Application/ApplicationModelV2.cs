namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The V2 application as sent to and read from api/application/v2: one change-tracked applicant
/// record per borrower.
/// </summary>
public class ApplicationModelV2
{
    public ApplicantModelV2 PrimaryApplicant { get; set; }
    public List<ApplicantModelV2> CoBorrowers { get; set; }
}
