namespace Zenlaria.App.Components.Enumeration;

/// <summary>
/// Language ids as stored in a preferred-language field.
/// </summary>
public enum LanguageCode
{
    English = 1,
    Spanish = 2
}
