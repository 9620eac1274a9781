namespace Zenlaria.Lms.Api.Enumeration.Sbt;

/// <summary>
/// Group a text message is sent for.
/// </summary>
public enum SbtGroupType
{
    NotSpecified,
    SalesAssociate
}
