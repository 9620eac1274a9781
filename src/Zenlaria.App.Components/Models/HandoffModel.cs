using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.App.Components.Models;

/// <summary>
/// Model returned during handoff action
/// </summary>
public class HandoffModel
{
    public string Token { get; set; }

    public string Username { get; set; }

    public string TargetRelativePage { get; set; }

    public UserKind UserKind { get; set; }
}
