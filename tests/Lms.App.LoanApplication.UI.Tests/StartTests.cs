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
    public async Task The_Spanish_button_stores_the_culture_and_reloads()
    {
        using var ctx = new TestApp();
        await ctx.Start("/error");
        var app = ctx.Render<App>();

        app.WaitForElements(".nav-btns button")[1].Click();

        app.WaitForAssertion(() =>
        {
            var stored = ctx.JSInterop.VerifyInvoke("localStorage.setItem");
            Assert.Equal(new object[] { "culture", "es-US" }, stored.Arguments);
            ctx.JSInterop.VerifyInvoke("window.location.reload");
        });
    }
}
