using Flurl.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using System.Net.Http.Json;
using Zenlaria.App.Components.Providers;
using Zenlaria.Shared.Api.Models.System;
using Zenlaria.Lms.App.LoanApplication.UI.Core;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers
{
    /// <summary>
    /// Products provider that reads its settings from application configuration instead of calling
    /// the lending back-end.
    /// </summary>
    public class ProductsProvider : IProductsProvider
    {
        private readonly IConfiguration configuration;

        /// <summary>
        /// The Products provider.
        /// </summary>
        public ProductsProvider(IConfiguration configuration)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Gets the available products.
        /// </summary>
        /// <returns>The available products.</returns>
        public async Task<RelatedProducts> GetProducts()
        {
            // If "ProductsUrl" is missing the value is null and the request fails at the call, not
            // at startup.
            string productsUrl = configuration["ProductsUrl"];
            return await productsUrl.GetJsonAsync<RelatedProducts>();
        }

        /// <summary>
        /// Gets the available styleUrl.
        /// </summary>
        /// <returns>The available styleUrl.</returns>
        public async Task<string> GetStyleUrl()
        {
            // Always returns an empty string, so no product style URL is ever supplied from here.
            return String.Empty;
        }

        /// <summary>
        /// Gets the available apiKey.
        /// </summary>
        /// <returns>The available apiKey.</returns>
        public async Task<string> GetApiKey()
        {
            // Falls back to an empty string when "ProductApiKey" is not configured, so callers
            // never receive null.
            return configuration["ProductApiKey"] ?? String.Empty;
        }
    }
}
