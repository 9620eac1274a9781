namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The borrower's employer, entered in the income section.
/// </summary>
public class EmploymentModel
{
    public string LocalId { get; set; }
    public string EmployerName { get; set; }
    public string ContactPhoneNumber { get; set; }
    public DateTime? DateEmployed { get; set; }
}
