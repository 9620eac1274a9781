/*
 * Partial-update model that holds the borrower affidavit answer.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class DocumentResponsesModel : PartialUpdateModel
{
    private bool? _borrowerAffidavitConfirmed;

    public bool? BorrowerAffidavitConfirmed
    {
        get { return _borrowerAffidavitConfirmed; }
        // Every assignment, null included, also calls the inherited SetHasProperty with this
        // property's name, so set the value through the property and not the field.
        set { _borrowerAffidavitConfirmed = value; SetHasProperty(nameof(BorrowerAffidavitConfirmed)); }
    }
}
