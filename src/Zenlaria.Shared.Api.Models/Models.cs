namespace Zenlaria.Shared.Api.Models;

/// <summary>
/// A prepared handoff: the URL to send the browser to and the token it carries.
/// </summary>
public class PreparedHandoffRequest
{
    public string HandoffUrl { get; set; }
    public string Token { get; set; }
}
