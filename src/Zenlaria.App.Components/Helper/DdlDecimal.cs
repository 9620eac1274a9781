namespace Zenlaria.App.Components.Helper;

/// <summary>
/// A drop-down item: a decimal value and its display text.
/// </summary>
public class DdlDecimal
{
    public decimal Id { get; set; }

    public string Type { get; set; }
}
