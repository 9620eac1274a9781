/*
 * Language choices numbered from 1. The value 0 is not a defined member.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum PreferredLanguage
{
    English = 1,
    Spanish = 2
}
