/*
 * Carries a phone number, the PIN given for it and the message trigger category.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model
{
    public class PhoneConfirmationRequest
    {
        public string PhoneNumber { get; set; }
        public string Pin { get; set; }

        public MessageTriggerCategory Type { get; set; }
    }
}
