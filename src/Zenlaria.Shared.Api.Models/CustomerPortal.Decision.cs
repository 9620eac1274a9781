namespace Zenlaria.Shared.Api.Models.CustomerPortal.Decision;

/// <summary>
/// Asks for the decision e-mail, with the link it should carry.
/// </summary>
public class EmailDecisionRequest
{
    public string LinkUrl { get; set; }
}
