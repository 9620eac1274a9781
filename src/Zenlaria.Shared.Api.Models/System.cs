using Zenlaria.Lms.Api.Enumeration.Rules;

namespace Zenlaria.Shared.Api.Models.System;

/// <summary>
/// Addresses of the related products; ApiUrl is the base of every back-end call.
/// </summary>
public class RelatedProducts
{
    public string ApiUrl { get; set; }
    public string CustomerPortalUrl { get; set; }
    public string BlazorCustomerPortalUrl { get; set; }
    public string RetailPortalUrl { get; set; }
}

/// <summary>
/// A rule's value for a store and loan model; Value is the JSON value as read (bool, string or number).
/// </summary>
public class ZenlariaRule
{
    public Rule Rule { get; set; }
    public object Value { get; set; }

    public bool Boolean() => Convert.ToBoolean(Value);

    public string String() => Value?.ToString();
}

/// <summary>
/// A company rule's value as text.
/// </summary>
public class RuleModel
{
    public string Value { get; set; }
}
