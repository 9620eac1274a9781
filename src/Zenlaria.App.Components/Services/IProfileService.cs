namespace Zenlaria.App.Components.Services;

/// <summary>
/// Profile facade: the customer portal address and feature flags.
/// </summary>
public interface IProfileService
{
    Task<string> GetCustomerPortalProductUrl();

    Task<bool> GetFeatureFlag(int featureFlagType);
}
