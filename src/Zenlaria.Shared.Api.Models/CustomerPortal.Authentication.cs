namespace Zenlaria.Shared.Api.Models.CustomerPortal.Authentication;

/// <summary>
/// Answer to a portal login.
/// </summary>
public class AuthenticationResponse
{
}
