namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

/// <summary>
/// Model returned during handoff action
/// </summary>
public class HandoffModel
{
    public string Token { get; set; }

    public string Username { get; set; }

    public string TargetRelativePage { get; set; }
}
