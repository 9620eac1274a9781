/*
 * Represents one consent action on an application consent field as a PartialUpdateModel whose four
 * setters store the value and then call SetHasProperty with the property name.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application
{
    public class ApplicationConsentDocumentActionsResponseModel : PartialUpdateModel
    {
        private int _id;
        private int _applicationConsentFieldId;
        private int _consentActionId;
        private bool _isActive;

        public int Id
        {
            get => _id;
            set
            {
                // Id and the other members are non-nullable, so assigning 0 or false leaves the
                // same value an untouched field already holds. The value alone cannot tell the two
                // cases apart; only whether the setter ran and called SetHasProperty can.
                _id = value;
                this.SetHasProperty(nameof(Id));
            }
        }
        public int ApplicationConsentFieldId
        {
            get => _applicationConsentFieldId;
            set
            {
                _applicationConsentFieldId = value;
                this.SetHasProperty(nameof(ApplicationConsentFieldId));
            }
        }
        public int ConsentActionId
        {
            get => _consentActionId;
            set
            {
                _consentActionId = value;
                this.SetHasProperty(nameof(ConsentActionId));
            }
        }
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                this.SetHasProperty(nameof(IsActive));
            }
        }
    }
}
