using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;

namespace Zenlaria.App.Components.Providers;

/// <summary>
/// Customer portal profile calls: the signed-in profile, username checks and registration.
/// </summary>
public interface IProfileProvider
{
    Task<CustomerProfile> GetCustomerProfile();

    Task<bool> IsUsernameAvailable(string username, CancellationToken cancellationToken = default);

    Task<string> Register(Guid applicationId, string userName, string password, CancellationToken cancellationToken = default);
}
