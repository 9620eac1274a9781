using Zenlaria.Shared.Api.Models.System;

namespace Zenlaria.App.Components.Providers;

/// <summary>
/// Supplies the addresses of the related products (API, portals).
/// </summary>
public interface IProductsProvider
{
    Task<RelatedProducts> GetProducts();
}
