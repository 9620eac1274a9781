namespace Zenlaria.Shared.Api.Models.CustomerPortal;

/// <summary>
/// Funding method of a loan estimate or submission.
/// </summary>
public enum FundingMethod
{
    InstantOr2Day,
    ACH,
    Wire,
    Check,
    Card,
    InStore
}
