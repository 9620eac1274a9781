/*
 * bUnit tests that drive the app's card and bank pages through TestApp, with Flurl's HttpTest
 * standing in for the back-end and bUnit's JSInterop recording script calls. Each test first
 * registers canned answers, either directly or through AnswerTheCardPage or OpenTheBankSection, so
 * the calls made while the page renders find them. It then calls Start with a route and renders
 * either a page or the whole App. The assertions read three things: the recorded JS invocations,
 * the HTTP CallLog request bodies, and the NavigationManager URI. Section builds the per-field
 * visibility that the application configuration answer carries.
 */
using Bunit;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Zenlaria.App.Components.Customer.Cards;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// Cards and bank links: the add-card page opens the company's card processor and saves what it
/// hands back (PlugNPay by returning to a page of its own); the bank section lists the saved cards,
/// takes a bank account from the Finix form and links a bank through Plaid Link.
/// </summary>
public class CardTests
{
    /// <summary>
    /// Fixed application id, used both in the routes and, parsed with Guid.Parse, as the AppId
    /// parameter.
    /// </summary>
    private const string Id = "5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50";
    private const string Api = TestApp.ApiUrl + "/api";
    private const string SaveCard = Api + "/CustomerPortal/Customer/Cards";

    [Fact]
    public async Task A_card_added_from_the_offers_is_saved_as_the_processor_hands_it_back_and_the_offers_return()
    {
        using var ctx = new TestApp();
        AnswerTheCardPage(ctx.Http, "tunl");
        await ctx.Start($"/loan-application/{Id}/card/add");
        var page = ctx.Render<Pages.AddCard>(p => p.Add(c => c.AppId, Guid.Parse(Id)));

        page.WaitForAssertion(() => Assert.Contains("http://tunl.test/form", (string)ctx.JSInterop.Invocations["setTunlVariables"].Single().Arguments[0]!));
        // Run through page.InvokeAsync so SaveAsync executes on the renderer's dispatcher, as a
        // real callback from the frame would.
        await page.InvokeAsync(() => page.FindComponent<TunlComp>().Instance.SaveAsync(
            "{\"phardcode\":\"SUCCESS\",\"cardholderName\":\"Ann Lee\",\"vaultToken\":\"vt-1\",\"expDate\":\"09/29\",\"account\":\"XXXXXXXXXXXX1111\",\"card\":\"VISA\"}"));

        page.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/offers", Nav(ctx).Uri));
        var saved = JObject.Parse(ctx.Http.CallLog.Single(c => c.Request.Url == SaveCard).RequestBody);
        // Traced from the saved JSON: "09/29" gives month 9 and year 29 with two digits kept,
        // account XXXXXXXXXXXX1111 gives "1111", VISA is sent as 2, and the processor name comes
        // from the settings.
        Assert.Equal(("vt-1", "1111", 9, 29, 2, "tunl"), ((string)saved["CardReference"]!, (string)saved["LastFourCardNumber"]!,
            (int)saved["ExpireMonth"]!, (int)saved["ExpireYear"]!, (int)saved["CardType"]!, (string)saved["PreferredCardProcessor"]!));
    }

    /// <summary>
    /// Each processor maps to the one script that loads its form; levlpay shares Tunl's script,
    /// omniapay opens Finix's frame, flexpaymentsolutions uses OmniaPay's listener, and "unknown"
    /// calls none of them.
    /// </summary>
    [Theory]
    [InlineData("repay", "loadRepayIframeListener")]
    [InlineData("levlpay", "setTunlVariables")]
    [InlineData("omniapay", "setFinixIframe")]
    [InlineData("flexpaymentsolutions", "omniaPayListener")]
    [InlineData("payliance", "configurePaylianceIframe")]
    [InlineData("plugnpay", "loadPlugNPayIframe")]
    [InlineData("unknown", null)]
    public async Task The_companys_card_processor_decides_which_form_the_page_opens(string processor, string? script)
    {
        // All six loader scripts are listed so the check below can prove that every script other
        // than the expected one stayed uncalled.
        string[] scripts = ["loadRepayIframeListener", "setTunlVariables", "setFinixIframe", "omniaPayListener", "configurePaylianceIframe", "loadPlugNPayIframe"];
        using var ctx = new TestApp();
        AnswerTheCardPage(ctx.Http, processor);
        await ctx.Start($"/loan-application/{Id}/bank/card/add");
        var page = ctx.Render<Pages.AddCard>(p => p.Add(c => c.AppId, Guid.Parse(Id)));

        if (script is not null) page.WaitForAssertion(() => Assert.Single(ctx.JSInterop.Invocations[script]));
        Assert.All(scripts.Where(s => s != script), s => Assert.Empty(ctx.JSInterop.Invocations[s]));
        if (processor == "repay")
        {
            // Repay is called directly, with the app token and no back-end credentials.
            var repay = ctx.Http.CallLog.Select(c => c.HttpRequestMessage).Where(m => m.RequestUri!.Host == "repay.test").ToList();
            // Order matters: the checkout call returns form id cf-1, which the second call needs
            // in its one-time-use-url path.
            Assert.Equal(["/checkout/merchant/api/v1/checkout", "/checkout/merchant/api/v1/checkout-forms/cf-1/one-time-use-url"], repay.Select(m => m.RequestUri!.AbsolutePath));
            Assert.All(repay, m => Assert.Equal("apptoken app-1", m.Headers.Authorization!.ToString()));
            Assert.Equal("http://repay.test/form/1", page.Find("iframe#repay-iframe").GetAttribute("src"));
        }
        if (processor == "plugnpay")
        {
            // The third argument is the return URL, PlugNPay's own page under the bank card route.
            Assert.Equal($"http://localhost/loan-application/{Id}/bank/card/add/plugnpay", ctx.JSInterop.Invocations["loadPlugNPayIframe"].Single().Arguments[2]);
        }
    }

    /// <summary>
    /// "success" saves the card; any other status, such as "problem", must save nothing.
    /// </summary>
    [Theory]
    [InlineData("success", true)]
    [InlineData("problem", false)]
    public async Task PlugNPay_returns_to_a_page_that_saves_only_a_successful_card_and_goes_back_to_the_bank(string status, bool saves)
    {
        using var ctx = new TestApp();
        ctx.Http.ForCallsTo(SaveCard).RespondWithJson(new { success = true, paymentId = 41 });
        // Traced: card number ************4444 gives last four "4444", 11/28 gives month 11 and
        // year 28, and MASTERCARD is sent as card type 1.
        await ctx.Start($"/loan-application/{Id}/bank/card/add/plugnpay?pi_response_status={status}&pt_order_id=ord-7&pt_payment_name=Ann%20Lee"
            + "&pt_card_number=************4444&pt_card_expiration=11/28&pt_card_type=MASTERCARD&pt_error_message=declined");

        if (!saves)
        {
            // With a failed status the page throws while rendering (ThrowsAny accepts any
            // exception type), and SaveCard is never reached.
            Assert.ThrowsAny<Exception>(() => ctx.Render<Pages.AddPlugNPayCard>(p => p.Add(c => c.AppId, Guid.Parse(Id))));
            ctx.Http.ShouldNotHaveCalled(SaveCard);
            return;
        }
        var page = ctx.Render<Pages.AddPlugNPayCard>(p => p.Add(c => c.AppId, Guid.Parse(Id)));

        // After saving, the page returns to application step 1 with the #bank fragment.
        page.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#bank", Nav(ctx).Uri));
        var saved = JObject.Parse(ctx.Http.CallLog.Single(c => c.Request.Url == SaveCard).RequestBody);
        Assert.Equal(("ord-7", "Ann Lee", "4444", 11, 28, 1), ((string)saved["CardReference"]!, (string)saved["CardHolderName"]!,
            (string)saved["LastFourCardNumber"]!, (int)saved["ExpireMonth"]!, (int)saved["ExpireYear"]!, (int)saved["CardType"]!));
    }

    [Fact]
    public async Task The_bank_section_lists_the_saved_cards_and_takes_the_account_the_Finix_form_tokenized()
    {
        using var ctx = new TestApp();
        // This answer drives the first setFinixBankIframe call: isSandbox true becomes "Sandbox"
        // and applicationId AP1 is passed through.
        ctx.Http.ForCallsTo(Api + "/customerportal/customer/banks/GetOmniaPayBankInfo").RespondWithJson(new { applicationId = "AP1", isSandbox = true });
        ctx.Http.ForCallsTo(Api + "/CustomerPortal/Customer/Banks/TokenizeFinixBank/TK1").RespondWithJson(new
        {
            maskedAccountNumber = "XXXXXX3210", accountType = "PERSONAL_SAVINGS", routingNumber = "111000025", vaultToken = "PI1"
        });
        ctx.Http.ForCallsTo(Api + "/customerportal/customer/banks/111000025/name").RespondWithJson("Federal Reserve Bank of Dallas");
        var app = await OpenTheBankSection(ctx, "None", omniaPayAch: true);

        app.WaitForAssertion(() => Assert.Equal(new object?[] { "Sandbox", "AP1", null, false }, ctx.JSInterop.Invocations["setFinixBankIframe"].First().Arguments));
        // The token id TK1 leads to TokenizeFinixBank/TK1, whose routing number 111000025 in turn
        // leads to the bank-name lookup answered above.
        await app.InvokeAsync(() => BankSection.FinixBankActions("{\"id\":\"TK1\"}"));

        app.WaitForAssertion(() => Assert.Equal("Federal Reserve Bank of Dallas", app.Find("#account-name").GetAttribute("value")));
        // Only the last four digits, 3210 from XXXXXX3210, are shown, and the field is then
        // locked.
        Assert.Equal(("111000025", "3210"), (app.Find("#routing-number").GetAttribute("value"), app.Find("#account-number").GetAttribute("value")));
        Assert.True(app.Find("#account-number").HasAttribute("disabled"));
        // Splitting on null separators breaks on any whitespace, so the rendered card text
        // collapses to single spaces; card type 2 reads "Visa".
        Assert.Equal("Visa XXXXXXXXXXXX1111 Exp. 09/29", string.Join(' ', app.Find(".banksection-card-component-card").TextContent.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)));
    }

    [Fact]
    public async Task Plaid_Link_saves_the_public_token_it_hands_back_and_the_button_hides_once_connected()
    {
        using var ctx = new TestApp();
        // VerifyAccessToken answers false until /plaid/token has been called, so the connect
        // button is shown at first and hides only after the token is saved.
        var connected = false;
        ctx.Http.ForCallsTo(Api + "/plaid/VerifyAccessToken").RespondWith(() => new StringContent(connected ? "true" : "false"));
        ctx.Http.ForCallsTo(Api + "/plaid/LinkToken").RespondWithJson(new { link_token = "link-1" });
        ctx.Http.ForCallsTo(Api + "/plaid/token").RespondWith(() => { connected = true; return new StringContent("true"); });
        // Plaid Link, launched with link token link-1, hands back public token public-1.
        ctx.JSInterop.SetupModule("./js/PlaidLink.js").Setup<string>("launch_link", "link-1").SetResult("{\"public_token\":\"public-1\",\"error\":null}");
        var app = await OpenTheBankSection(ctx, "Plaid", omniaPayAch: false);

        app.WaitForElement("button.btn-secondary").Click();

        app.WaitForAssertion(() => Assert.Empty(app.FindAll("button.btn-secondary")));
        // The public token is posted as a JSON string, quotes included.
        ctx.Http.ShouldHaveCalled(Api + "/plaid/token").WithRequestBody("\"public-1\"");
        Assert.Equal("https://cdn.plaid.com/link/v2/stable/link-initialize.js", ctx.JSInterop.Invocations["loadJs"].Single().Arguments[0]);
    }

    /// <summary>
    /// The back-end of a signed-in customer (7) whose company uses the given card processor, with
    /// each processor's own answers: Repay's form id and one-time URL, Tunl's and OmniaPay's frames,
    /// Finix's application, Payliance's signature; saving a card succeeds.
    /// </summary>
    private static void AnswerTheCardPage(HttpTest http, string processor)
    {
        http.ForCallsTo(Api + "/customerportal/customer/profile").RespondWithJson(new { customerId = 7, firstName = "Ann", lastName = "Lee" });
        // The wildcard answers false for every feature flag.
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        // providerName and fundingName both carry the processor under test; apiBaseUrl and
        // authorizationToken set Repay's host and the "apptoken app-1" header that the Repay case
        // checks.
        http.ForCallsTo(Api + "/CustomerPortal/Company/CreditCardProcessors/Settings").RespondWithJson(new
        {
            providerName = processor, fundingName = processor, apiBaseUrl = "http://repay.test/", authorizationToken = "app-1", username = "merchant",
            storeNumber = 101, settingList = new[]
            {
                new { settingName = "environment", value = "sandbox" }, new { settingName = "MerchantId", value = "M1" },
                new { settingName = "Application Id", value = "AP1" }, new { settingName = "Sandbox", value = "true" }
            }
        });
        // Repay's two calls, in turn (their requests are rebuilt before sending, so no URL filter sees them).
        if (processor == "repay") http.RespondWithJson(new { checkoutFormId = "cf-1" }).RespondWithJson(new { url = "http://repay.test/form/1" });
        http.ForCallsTo(Api + "/CustomerPortal/Customer/Cards/GetTunlIframeUrl").RespondWithJson(new { message = "SUCCESS", iframeUrl = "http://tunl.test/form/1" });
        http.ForCallsTo(Api + "/CustomerPortal/Customer/Cards/GetOmniaPayIframeUrl").RespondWithJson(new { iframeUrl = "http://omniapay.test/form/1" });
        // The Payliance signature is answered as plain text, not JSON.
        http.ForCallsTo(Api + "/CustomerPortal/Company/CreditCardProcessors/GetCardHeaderSignature").RespondWith("c2lnbmF0dXJl");
        http.ForCallsTo(SaveCard).RespondWithJson(new { success = true, paymentId = 41 });
    }

    /// <summary>
    /// Opens the bank section of a signed-in customer with one saved Visa card, under a
    /// configuration naming the bank data provider and whether bank accounts go through Finix.
    /// </summary>
    private static async Task<IRenderedComponent<App>> OpenTheBankSection(TestApp ctx, string bankDataProvider, bool omniaPayAch)
    {
        // A stored JWT makes the customer signed in.
        ctx.JSInterop.Setup<string?>("localStorage.getItem", "jwt").SetResult("jwt-1");
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/Version").RespondWithJson(2);
        ctx.Http.ForCallsTo($"{Api}/application/GetApplicationStatus/{Id}").RespondWithJson("InProgress");
        ctx.Http.ForCallsTo($"{Api}/customerportal/customer/application/{Id}/verify").RespondWithJson(true);
        ctx.Http.ForCallsTo($"{Api}/customerportal/refinance/checkForLoan/{Id}").RespondWithJson(0);
        // A primary applicant with customer id 7 and no co-borrowers.
        ctx.Http.ForCallsTo($"{Api}/application/v2/{Id}")
            .RespondWithJson(new { PrimaryApplicant = new { CustomerId = 7, FirstName = "Ann" }, CoBorrowers = Array.Empty<object>() });
        // The provider and the Finix ACH flag come from the arguments; the sections decide which
        // fields are visible.
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/configuration").RespondWithJson(new
        {
            BankDataProvider = bankDataProvider, IsOmniaPayAch = omniaPayAch,
            ApplicationSectionConfigurationModels = new[]
            {
                Section("General", "FirstName", "MiddleName LastName Suffix Email Phone PhoneType VerificationPhoneType Birthdate SsnId "
                    + "ConfirmSsnId HeardAbout Military UserName Password ConfirmPassword"),
                Section("Bank", "BankType RoutingNumber AccountNumber BankName BankInstantVerficationOption BankAddCards", "DoYouHaveBankAccount AccountOpenDate BankBalance")
            }
        });
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/consents/configuration").RespondWithJson(Array.Empty<object>());
        ctx.Http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        ctx.Http.ForCallsTo(Api + "/options/classes/*").RespondWithJson(new[] { new { OptionItemId = 1, Item = "Mobile" } });
        ctx.Http.ForCallsTo(Api + "/system/states").RespondWithJson(new { Items = new[] { new { stateId = 1, abbrev = "TX", state = "Texas" } } });
        // The profile carries one saved card of type 2, expiring 9/29, which the bank section
        // lists.
        ctx.Http.ForCallsTo(Api + "/customerportal/customer/profile").RespondWithJson(new
        {
            customerId = 7, firstName = "Ann", cards = new[] { new { cardType = 2, accountNumberMasked = "XXXXXXXXXXXX1111", expirationMonth = 9, expirationYear = 29 } }
        });
        await ctx.Start($"/loan-application/{Id}/1#bank");
        return ctx.Render<App>();
    }

    /// <summary>
    /// Hidden fields come first, then optional ones; for example, Section("Bank", six names, three
    /// names) yields 3 Hidden and 6 Optional entries, and General yields 15 Hidden and only
    /// FirstName as Optional.
    /// </summary>
    private static object Section(string name, string optional, string hidden) => new
    {
        Section = name,
        IsVisible = true,
        FieldConfigurations = hidden.Split(' ').Select(field => new { Field = field, FieldVisibility = "Hidden" })
            .Concat(optional.Split(' ').Select(field => new { Field = field, FieldVisibility = "Optional" }))
    };

    /// <summary>
    /// Resolved on each call, so it reports the URI after any navigation the page has made.
    /// </summary>
    private static NavigationManager Nav(TestApp ctx) => ctx.Services.GetRequiredService<NavigationManager>();
}
