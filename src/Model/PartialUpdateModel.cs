/*
 * Base class that keeps the names of properties that derived classes mark as set, so callers can
 * check a single name or read all of them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

[ExcludeFromCodeCoverage]
public abstract class PartialUpdateModel
{
    private readonly HashSet<string> _properties = new HashSet<string>();

    public bool HasProperty(string propertyName) => _properties.Contains(propertyName);

    protected void SetHasProperty(string propertyName) => _properties.Add(propertyName);

    /// <summary>
    /// Returns the live set rather than a copy, so a caller that changes it changes this instance's
    /// record.
    /// </summary>
    public HashSet<string> GetProperties() => _properties;
}
