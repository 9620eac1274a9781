/*
 * Carries a single launch action type.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class LaunchActionsResponse
{
    public LaunchActionType Type { get; set; }
}
