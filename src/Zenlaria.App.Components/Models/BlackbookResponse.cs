namespace Zenlaria.App.Components.Models;

/// <summary>
/// Answer of the vehicle lookup by VIN; no field is read yet.
/// </summary>
public class BlackbookResponse
{
}
