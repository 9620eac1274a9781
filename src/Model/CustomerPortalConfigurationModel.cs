/*
 * One customer portal setting: ids, a value with a Spanish variant, its value type and extension,
 * and type and category enums; the owner and audit fields are kept out of JSON.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

[ExcludeFromCodeCoverage]
public class CustomerPortalConfigurationModel
{
    public uint ConfigurationId { get; set; }

    /// <summary>
    /// Newtonsoft skips this property and the audit properties below on both serialize and
    /// deserialize, so they keep their defaults when read from JSON.
    /// </summary>
    [JsonIgnore]
    public uint CompanyId { get; set; }

    public uint SetId { get; set; }

    public string Value { get; set; }

    public string SpanishValue { get; set; }

    public string ValueType { get; set; }

    public string ValueTypeExtension { get; set; }

    public CustomerPortalConfigurationType ConfigurationType { get; set; }

    public CustomerPortalConfigurationCategoryType ConfigurationCategory { get; set; }

    [JsonIgnore]
    public uint CreatedById { get; set; }

    [JsonIgnore]
    public DateTime CreatedDatetime { get; set; }

    [JsonIgnore]
    public uint? ModifiedById { get; set; }

    [JsonIgnore]
    public DateTime? ModifiedDatetime { get; set; }

    /// <summary>
    /// Names come first, then values: ConfigurationId 5 and CompanyId 7 give "ConfigurationId:
    /// CompanyId, 5: 7".
    /// </summary>
    public override string ToString() => $"{nameof(ConfigurationId)}: {nameof(CompanyId)}, {ConfigurationId}: {CompanyId}";
}
