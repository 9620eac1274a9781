using Zenlaria.App.Components.Models;
using Zenlaria.Shared.Api.Models;

namespace Zenlaria.App.Components.Providers;

/// <summary>
/// Exchanges handoff tokens and prepares handoffs to another product.
/// </summary>
public interface IHandoffProvider
{
    Task<HandoffModel> GetHandoff(string token, CancellationToken cancellationToken = default);

    Task<PreparedHandoffRequest> CreateHandOff(string targetDomain, string targetPage, CancellationToken cancellationToken = default);
}
