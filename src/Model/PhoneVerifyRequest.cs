/*
 * Asks for a phone number to be checked under a given message trigger category and group type.
 */
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.Sbt;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class PhoneVerifyRequest
{
    public string PhoneNumber { get; set; }
    public MessageTriggerCategory Type { get; set; }
    public SbtGroupType GroupType { get; set; }
}
