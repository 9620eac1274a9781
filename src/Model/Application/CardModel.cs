namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The applicant's card as the back-end keeps it; the UI only carries it between V1 and V2.
/// </summary>
public class CardModel
{
}
