/*
 * Property kinds: Personal = 1 and Vehicle = 2. No zero member is declared.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum PropertyType
{
    Personal = 1,
    Vehicle = 2
}
