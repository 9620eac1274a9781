/*
 * Condition grades rank Excellent 1, Good 2, Fair 3, Poor 4. Enum.GetValues returns them in that
 * value order, not in declared order.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum PropertyConditionType  
{
    Excellent = 1,

    Fair = 3,

    Good = 2,

    Poor = 4
}
