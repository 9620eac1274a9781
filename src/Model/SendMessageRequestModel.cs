/*
 * Asks for a message to a phone number, tied to an application id if one is given, with a
 * category, a group type, optional text and an optional preferred language id.
 */
using Zenlaria.Lms.Api.Enumeration.Sbt;
using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class SendMessageRequestModel
{
    public Guid? ApplicationID { get; set; }
    public string PhoneNumber { get; set; }
    public MessageTriggerCategory Type { get; set; }
    public SbtGroupType GroupType { get; set; }
    public string? Message { get; set; } 
    public short? PreferredLangId { get; set; }
}
