/*
 * Own or rent, numbered from 1 with no zero member, unlike the NotSpecified member of the V2
 * OwnershipType.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum OwnershipType
{
    Own = 1,
    Rent = 2
}
