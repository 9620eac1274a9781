/*
 * Renders App, or calls Program.ApplyCulture directly, to check the page shell and language
 * handling, with loose JS interop recording the localStorage and reload calls. The tests cover the
 * layout on an error page, an address whose ForceLanguage query overrides a stored Spanish
 * culture, and a click on a language button.
 */
using System.Globalization;
using Bunit;
using Zenlaria.Lms.App.LoanApplication.UI;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

public class StartTests
{
    [Fact]
    public async Task A_page_shows_in_the_layout_with_the_lender_stylesheet_and_language_buttons()
    {
        using var ctx = new TestApp();
        await ctx.Start("/errors/no-access");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() =>
        {
            Assert.Contains("Not authorized", app.Markup);
            Assert.Equal(TestApp.ApiUrl + "/api/customerportal/styles/head.css", app.Find("link[rel=stylesheet]").GetAttribute("href"));
            Assert.Equal(new[] { "English", "Spanish" }, app.FindAll(".nav-btns button").Select(b => b.TextContent));
        });
    }

    [Fact]
    public async Task An_address_that_forces_English_is_in_English_from_its_first_load_whatever_culture_was_stored()
    {
        using var ctx = new TestApp();
        // The stored culture is Spanish, so the forced English has something to override.
        ctx.JSInterop.Setup<string?>("localStorage.getItem", "culture").SetResult("es-US");
        await ctx.Start("/errors/unknown_qr_code?ForceLanguage=English");

        await Program.ApplyCulture(ctx.Services);

        Assert.Equal("en-US", CultureInfo.DefaultThreadCurrentUICulture!.Name);
        var stored = ctx.JSInterop.Invocations["localStorage.setItem"].Select(i => i.Arguments.ToArray()).ToList();
        // The culture is stored before the forceLanguage key, and the assertion checks that order.
        Assert.Equal(new[] { new object[] { "culture", "en-US" }, new object[] { "forceLanguage", "English" } }, stored);
    }

    [Fact]
    public async Task The_Spanish_button_stores_the_culture_and_reloads()
    {
        using var ctx = new TestApp();
        await ctx.Start("/error");
        var app = ctx.Render<App>();

        // The second language button is Spanish, following the button order the first test
        // asserts.
        app.WaitForElements(".nav-btns button")[1].Click();

        app.WaitForAssertion(() =>
        {
            var stored = ctx.JSInterop.VerifyInvoke("localStorage.setItem");
            Assert.Equal(new object[] { "culture", "es-US" }, stored.Arguments);
            ctx.JSInterop.VerifyInvoke("window.location.reload");
        });
    }
}
