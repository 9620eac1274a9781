using Bunit;
using Flurl.Http.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Zenlaria.Lms.App.LoanApplication.UI;
using Zenlaria.Lms.App.LoanApplication.UI.Core;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// A bUnit context joined as Program joins the app: the same registrations, the products address
/// from configuration, and the back-end answered by Flurl's HttpTest.
/// </summary>
public class TestApp : BunitContext
{
    public const string ApiUrl = "http://api.test";

    public HttpTest Http { get; } = new HttpTest();

    public TestApp()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Program.AddServices(Services);
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["ProductsUrl"] = ApiUrl + "/api/products" })
            .Build());
        Http.ForCallsTo(ApiUrl + "/api/products").RespondWithJson(new
        {
            ApiUrl,
            CustomerPortalUrl = "http://portal.test",
            BlazorCustomerPortalUrl = "http://portal.test/b",
            RetailPortalUrl = "http://retail.test"
        });
    }

    /// <summary>What Program does before the first render.</summary>
    public async Task Start(string page)
    {
        await Services.GetRequiredService<SessionContext>().Prepare();
        Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo(page);
    }

    protected override void Dispose(bool disposing)
    {
        Http.Dispose();
        base.Dispose(disposing);
    }
}
