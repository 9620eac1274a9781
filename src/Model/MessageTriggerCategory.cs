/*
 * Categories of message trigger. NotSpecified = 0 is the unset default.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum MessageTriggerCategory
{
    NotSpecified = 0,
    Marketing = 1,
    Business = 2,
    Privacy = 3
}
