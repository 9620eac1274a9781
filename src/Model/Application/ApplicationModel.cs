namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The V1 application as sent to and read from api/application: the primary applicant and its
/// co-borrowers, with the application-level sections of the primary applicant beside them.
/// </summary>
public class ApplicationModel
{
    public ApplicantModel Applicant { get; set; }
    public List<ApplicantModel> Coborrowers { get; set; }

    public BankModel Bank { get; set; }
    public IdentificationCardModel Identification { get; set; }
    public EmploymentModel Employment { get; set; }
    public IncomeModel Income { get; set; }
    public SupplementalInformationModel SupplementalInformation { get; set; }
    public LoanRequestModel LoanRequestInformation { get; set; }
    public PersonalPropertyModel PersonalProperty { get; set; }
    public PreQualModel PreQualification { get; set; }
    public VehiclePropertyModel VehicleProperty { get; set; }
    public List<VehiclePropertyModel> VehicleProperties { get; set; }
    public LoanApplicationLinkModel LoanApplicationLink { get; set; }
}
