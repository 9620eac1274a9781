/*
 * Holds settable values with no logic; only Condition and EstimatedValue are value types, and both
 * are nullable, so unset values stay null.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

/// <summary>
/// The personal property pledged, as the personal property section enters it.
/// </summary>
public class PersonalPropertyModel
{
    public string LocalId { get; set; }
    public string Make { get; set; }
    public string Model { get; set; }
    public string SerialNumber { get; set; }
    /// <summary>
    /// Nullable, so an unchosen condition stays null instead of taking the enum's default value.
    /// </summary>
    public PropertyConditionType? Condition { get; set; }
    /// <summary>
    /// Null means no estimate was given, which is distinct from an estimate of zero.
    /// </summary>
    public decimal? EstimatedValue { get; set; }
    public string AddressOne { get; set; }
    public string AddressTwo { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string Zip { get; set; }
    public string StateAbbreviation { get; set; }
}
