using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Shared.Api.Models.CustomerPortal.Offers.DecisionEngine;

/// <summary>
/// The decision on an application and the offers made.
/// </summary>
public class DecisionResult
{
    public bool IsApproved { get; set; }
    public DecisionOffer[] Offers { get; set; }
}

/// <summary>
/// One offer; DecisionProductCode ("pdl", "ilp") stands in when LoanClassType is not set.
/// </summary>
public class DecisionOffer
{
    public uint LoanModelId { get; set; }
    public string DisplayName { get; set; }
    public LoanClassType LoanClassType { get; set; }
    public string DecisionProductCode { get; set; }
    public decimal Amount { get; set; }
    public bool IsSingleOffer { get; set; }
    public bool IsEnrollAutoPayments { get; set; }
}
