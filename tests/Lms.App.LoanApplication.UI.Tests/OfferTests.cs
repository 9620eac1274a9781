/*
 * Each test opens the offers page of the rendered App through bUnit, with every back-end call
 * answered by Flurl's HttpTest. It then clicks and types as a customer would and checks where the
 * app navigates and what it posts to the submit endpoint. OpenTheOffers registers all the fake
 * answers before it starts the session and renders, because the page fetches them while it loads.
 * Tests that need a different answer register it before calling OpenTheOffers. Click waits for the
 * re-rendered markup before it acts, AssertSubmitsOnlyIfValid covers both outcomes of a submit,
 * and Submitted reads the one posted request back from the call log.
 */
using AngleSharp.Dom;
using Bunit;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Shared.Api.Models.CustomerPortal;
using Zenlaria.Shared.Api.Models.CustomerPortal.Loan;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// The offers page of an approved application: the customer chooses a product, an amount and a way
/// to receive the funds and submits; the amount, draw and funding-fee rules hold the submit back.
/// </summary>
public class OfferTests
{
    /// <summary>
    /// The application id appears in every application route below, so the fake answers and the
    /// page route must use this same value.
    /// </summary>
    private const string Id = "5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50";
    private const string Api = TestApp.ApiUrl + "/api";
    /// <summary>
    /// Submitted and the ShouldHaveCalled checks compare against this exact string, so it must
    /// match the URL the app posts to character for character.
    /// </summary>
    private const string Submit = $"{Api}/application/{Id}/submit";
    private const string ESignUrl = $"{Api}/application/{Id}/esign?token=t1";

    [Fact]
    public async Task Submitting_an_offer_sends_the_choices_and_goes_to_e_sign_with_the_portal_hand_off()
    {
        using var ctx = new TestApp();
        var app = await OpenTheOffers(ctx);

        Click(app, "div.funding-method-btn", "Bank transfer");
        app.WaitForAssertion(() => Assert.Contains("Convenience fee", app.Markup));
        // 1000 is in the default installment amounts (500 to 3000 in steps of 100), and
        // OpenTheOffers fakes an estimate for (11, 1000), so the update gets real figures back.
        app.Find("input.k-slider").Change("1000");
        Click(app, "button", "Update Loan Details");
        // The protection plan is priced again for the new amount.
        app.WaitForAssertion(() => ctx.Http.ShouldHaveCalled(Api + "/loanmodel/ancillaryproducts/offer").WithRequestBody("*\"LoanAmount\":1000*"));
        Click(app, "button", "Learn more about protection");
        Click(app, ".loan-protection button", "Accept");
        app.Find("#autopay-checkbox").Change(true);
        Click(app, "button", "Submit");

        app.WaitForAssertion(() => Assert.Equal(ESignUrl + "&returnUrl=http://portal.test/h/h1", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        var sent = Submitted(ctx.Http);
        // Model 11 is the installment loan and 1000 is the amount set by the slider; an
        // installment loan carries no draw.
        Assert.Equal((11u, 1000m, null), (sent.LoanModelId, sent.LoanAmount, sent.DrawAmount));
        // DisbursementId 1 is the fundingId of the faked bank transfer. The funding method is the
        // one from the fee option above zero, which the fee section picks on its own.
        Assert.Equal((DisbursementType.Ach, 1u, FundingMethod.InstantOr2Day), (sent.DisbursementType, sent.DisbursementId, sent.FundingMethod));
        Assert.Equal((true, 1u, PaymentType.BankAccount), (sent.IsAutoPay, sent.PaymentMethodId, sent.PaymentType));
        // Accepting without choosing a plan sends 901, the first fee of the faked protection
        // product.
        Assert.Equal(new uint[] { 901 }, sent.OptionalFeeIds);
        ctx.Http.ShouldHaveCalled(Api + "/authenticate/handoff/create").WithRequestBody("*\"TargetRelativePage\":\"/document-requests/upload\"*");
    }

    [Fact]
    public async Task An_associate_who_submits_an_offer_goes_to_the_retail_portal()
    {
        using var ctx = new TestApp();
        var app = await OpenTheOffers(ctx);
        // The login runs on the renderer's dispatcher, so the page sees the associate session
        // before Submit is clicked.
        await app.InvokeAsync(() => ctx.Services.GetRequiredService<Core.SessionContext>().CompleteLogin("avery", "jwt-a", Zenlaria.Lms.Api.Enumeration.UserKind.Associate));
        Click(app, "button", "Decline protection");
        app.Find("#autopay-checkbox").Change(true);
        Click(app, "button", "Submit");

        app.WaitForAssertion(() => ctx.Http.ShouldHaveCalled(Submit));
        // The retail address comes from RetailPortalUrl in the products answer that TestApp fakes;
        // an associate gets no customer-portal hand-off.
        app.WaitForAssertion(() => Assert.Equal("http://retail.test/home", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        ctx.Http.ShouldNotHaveCalled(Api + "/authenticate/handoff/create");
    }

    [Theory]
    [InlineData("1500", false)]
    [InlineData("2500", true)]
    public async Task A_typed_amount_must_lie_in_one_of_the_offered_ranges(string typed, bool valid)
    {
        using var ctx = new TestApp();
        // With ranges 500–1000 and 2000–3000, a typed 1500 falls in the gap and 2500 falls inside
        // the second range; both amounts have faked estimates.
        var app = await OpenTheOffers(ctx, new { loanModelId = 11, minMaxRanges = new[] { new { minimum = 500, maximum = 1000 }, new { minimum = 2000, maximum = 3000 } } });

        app.Find("input.amount-textbox").Change(typed);
        Click(app, "button", "Decline protection");

        AssertSubmitsOnlyIfValid(ctx, app, valid, "Please select a valid loan amount");
        if (valid) Assert.Equal(2500m, Submitted(ctx.Http).LoanAmount);
    }

    [Theory]
    [InlineData(49, false)]
    [InlineData(2501, false)]
    [InlineData(50, true)]
    [InlineData(null, true)]
    public async Task A_line_of_credit_draw_must_lie_between_the_minimum_draw_and_the_loan_amount_unless_none_is_taken(int? draw, bool valid)
    {
        using var ctx = new TestApp();
        var app = await OpenTheLineOfCredit(ctx);

        // The draw box keeps a typed draw within these bounds, so only the service can set one outside them.
        if (draw is null)
            NoDraw(app).Change(true);
        else
            ctx.Services.GetRequiredService<OffersService>().SetDrawAmount(draw.Value);

        AssertSubmitsOnlyIfValid(ctx, app, valid, "The draw amount is not valid");
        if (!valid) return;
        var sent = Submitted(ctx.Http);
        // A submit without a draw may send DrawAmount as null or 0, so both sides fall back to 0
        // before they are compared.
        Assert.Equal((21u, 2500m, draw ?? 0m), (sent.LoanModelId, sent.LoanAmount, sent.DrawAmount ?? 0m));
    }

    [Fact]
    public async Task Taking_a_draw_again_after_choosing_none_submits_the_loan_amount_less_the_draw_fee_as_proceeds()
    {
        using var ctx = new TestApp();
        var app = await OpenTheLineOfCredit(ctx);

        NoDraw(app).Change(true);
        NoDraw(app).Change(false);

        // Net proceeds is looked up within its own details section, so another section showing the
        // same figure cannot satisfy the check.
        app.WaitForAssertion(() => Assert.Contains("$2375.00", app.FindAll(".loan-details-section").Single(d => d.TextContent.Contains("Net proceeds")).TextContent));
        Click(app, "button", "Submit");
        app.WaitForAssertion(() => ctx.Http.ShouldHaveCalled(Submit));
        Assert.Equal(2500m, Submitted(ctx.Http).DrawAmount);
    }

    [Fact]
    public async Task Declining_protection_after_accepting_another_plan_sends_no_plan()
    {
        using var ctx = new TestApp();
        var app = await OpenTheOffers(ctx);
        Click(app, "button", "Learn more about protection");
        Click(app, ".loan-protection button", "Accept");
        Click(app, "button", "Learn more about protection");
        // The Plus option is checked inside WaitForAssertion because the plan list renders only
        // after the dialog opens.
        app.WaitForAssertion(() => app.FindAll(".loan-protection label").Single(l => l.TextContent.Contains("Plus")).QuerySelector("input")!.Change(true));
        Click(app, ".loan-protection button", "Decline");
        app.Find("#autopay-checkbox").Change(true);
        Click(app, "button", "Submit");

        app.WaitForAssertion(() => ctx.Http.ShouldHaveCalled(Submit));
        // Declining may send either an empty list or null, so null is treated as empty.
        Assert.Empty(Submitted(ctx.Http).OptionalFeeIds ?? []);
    }

    [Fact]
    public async Task An_offer_whose_consent_documents_are_not_saved_goes_to_the_error_page_unsubmitted()
    {
        using var ctx = new TestApp();
        // OpenTheOffers does not fake this route, so this 500 answer is the only one, and the save
        // of the consent documents fails.
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/customer/applicationconsentdocuments").RespondWith(status: 500);
        var app = await OpenTheOffers(ctx);
        Click(app, "button", "Decline protection");
        app.Find("#autopay-checkbox").Change(true);
        Click(app, "button", "Submit");

        app.WaitForAssertion(() => Assert.Equal("http://localhost/error", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        ctx.Http.ShouldNotHaveCalled(Submit);
    }

    [Fact]
    public async Task An_application_without_a_present_offer_is_handed_off_to_the_portal_without_loading_offers()
    {
        using var ctx = new TestApp();
        // This answer is registered before the true answer in OpenTheOffers. HttpTest uses the
        // first setup that matches, so the page sees false.
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/presentOffer").RespondWithJson(false);
        var app = await OpenTheOffers(ctx);

        app.WaitForAssertion(() => Assert.Equal("http://portal.test/h/h1", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        ctx.Http.ShouldNotHaveCalled($"{Api}/application/{Id}/decision/full");
    }

    [Fact]
    public async Task A_product_whose_ranges_all_lie_above_its_offered_amount_is_left_out()
    {
        using var ctx = new TestApp();
        // The only range, 3500–4000, lies above the 3000 offered for model 11, so the installment
        // product is left with no amount it can offer.
        var app = await OpenTheOffers(ctx, new { loanModelId = 11, minMaxRanges = new[] { new { minimum = 3500, maximum = 4000 } } });

        app.WaitForAssertion(() => Assert.Single(app.FindAll("button.loan-selection-btn"), b => b.TextContent.Contains("Line of Credit")));
        Assert.DoesNotContain(app.FindAll("button.loan-selection-btn"), b => b.TextContent.Contains("Installment Loan"));
    }

    [Fact]
    public async Task A_funding_fee_above_zero_must_be_chosen()
    {
        using var ctx = new TestApp();
        var app = await OpenTheOffers(ctx);
        Click(app, "div.funding-method-btn", "Bank transfer");
        app.WaitForAssertion(() => Assert.Contains("Convenience fee", app.Markup));
        Click(app, "button", "Decline protection");

        // The fee section always picks the first fee above zero, so only the service can clear it.
        await ctx.Services.GetRequiredService<OffersService>().UpdateFundingMethodFee(null);

        AssertSubmitsOnlyIfValid(ctx, app, false, "Please select a funding fee option");
    }

    private static void AssertSubmitsOnlyIfValid(TestApp ctx, IRenderedComponent<App> app, bool valid, string error)
    {
        if (valid)
        {
            Click(app, "button", "Submit");
            app.WaitForAssertion(() => ctx.Http.ShouldHaveCalled(Submit));
            return;
        }

        // A disabled Submit cannot be clicked; an enabled one is, and the submit's own checks must stop it.
        var submit = app.FindAll("button").Single(b => b.TextContent.Trim() == "Submit");
        if (!submit.HasAttribute("disabled")) submit.Click();
        app.WaitForAssertion(() => Assert.Contains(error, app.Markup));
        ctx.Http.ShouldNotHaveCalled(Submit);
    }

    private static void Click(IRenderedComponent<App> app, string selector, string text)
    {
        // The wait requires exactly one matching element that is also enabled. A button that is
        // still disabled, or present twice, keeps the wait going until the render settles.
        app.WaitForAssertion(() => Assert.Single(app.FindAll(selector), e => e.TextContent.Contains(text) && !e.HasAttribute("disabled")));
        // The elements are looked up again because the earlier result may belong to markup that
        // has since re-rendered.
        app.FindAll(selector).Single(e => e.TextContent.Contains(text)).Click();
    }

    /// <summary>The offers with protection declined, Line of Credit chosen and autopay on.</summary>
    private static async Task<IRenderedComponent<App>> OpenTheLineOfCredit(TestApp ctx)
    {
        var app = await OpenTheOffers(ctx);
        Click(app, "button", "Decline protection");
        Click(app, "button.loan-selection-btn", "Line of Credit");
        app.WaitForAssertion(() => app.Find("#draw-amount-textbox"));
        app.Find("#autopay-checkbox").Change(true);
        return app;
    }

    /// <summary>
    /// On the line-of-credit page, the only checkbox besides autopay is the no-draw box. Single
    /// throws if the page ever shows a third checkbox.
    /// </summary>
    private static IElement NoDraw(IRenderedComponent<App> app) => app.FindAll("input[type=checkbox]").Single(box => box.Id != "autopay-checkbox");

    private static ApplicationSubmitRequest Submitted(HttpTest http) =>
        JsonConvert.DeserializeObject<ApplicationSubmitRequest>(http.CallLog.Single(c => c.Request.Url.ToString() == Submit).RequestBody);

    /// <summary>
    /// Opens the offers page of an application approved for an installment loan (up to 3,000, in
    /// steps of 100 unless other amounts are given) and a line of credit (300 to 2,500), answered as
    /// the back-end stand-in answers: bank transfer with a fee or cash for the installment loan,
    /// loan protection offered with it, autopay from the application's bank account, and an e-sign
    /// address for the submitted offer.
    /// </summary>
    private static async Task<IRenderedComponent<App>> OpenTheOffers(TestApp ctx, object installmentAmounts = null)
    {
        var http = ctx.Http;
        // The culture comes from local storage through JS interop; all other interop calls are
        // loose and return defaults.
        ctx.JSInterop.Setup<string>("localStorage.getItem", "culture").SetResult("en-US");
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        http.ForCallsTo(Api + "/customerportal/customer/profile").RespondWithJson(new { customerId = 1001, firstName = "Ann", lastName = "Lee" });
        http.ForCallsTo($"{Api}/application/{Id}/presentOffer").RespondWithJson(true);
        http.ForCallsTo($"{Api}/application/{Id}/decision/full").RespondWithJson(new
        {
            isApproved = true,
            offers = new object[]
            {
                new { loanModelId = 11, displayName = "Installment Loan", loanClassType = 2, decisionProductCode = "ilp", amount = 3000, isEnrollAutoPayments = false },
                new { loanModelId = 21, displayName = "Line of Credit", loanClassType = 4, decisionProductCode = "loc", amount = 2500, isEnrollAutoPayments = true }
            }
        });
        http.ForCallsTo($"{Api}/Application/{Id}/loan_models/Amounts").RespondWithJson(new object[]
        {
            installmentAmounts ?? new { loanModelId = 11, amounts = Enumerable.Range(5, 26).Select(i => i * 100) },
            new { loanModelId = 21, minMaxRanges = new[] { new { minimum = 300, maximum = 2500 } } }
        });
        // The line-of-credit funding answer reuses the bank transfer as its only option, so both
        // products post DisbursementId 1.
        var bank = (object)new { fundingId = 1, fundingType = "Ach", fundingName = "Bank transfer", fundingAccountNumber = "000123456789" };
        http.ForCallsTo(Api + "/CustomerPortal/loans/loanmodel/11/funding/methods").RespondWithJson(new
        {
            cardSupported = true, fundingMethods = new[] { bank, new { fundingId = 2, fundingType = "Cash", fundingName = "Cash at the store" } }
        });
        http.ForCallsTo(Api + "/CustomerPortal/loans/loanmodel/21/funding/methods").RespondWithJson(new { cardSupported = false, fundingMethods = new[] { bank } });
        http.ForCallsTo($"{Api}/CustomerPortal/Loans/LoanModel/*/{Id}").RespondWithJson(new { fundingMethodId = 13 });
        http.ForCallsTo(Api + "/CustomerPortal/Loans/LoanModel/*/Funding/Methods/Cash/Fees/*").RespondWithJson(Array.Empty<object>());
        http.ForCallsTo(Api + "/CustomerPortal/Loans/LoanModel/*/Funding/Methods/Ach/Fees/*")
            .RespondWithJson(new[] { new { method = 0, feeAmount = 0m }, new { method = 1, feeAmount = 20m } });
        foreach (var (model, amount) in new[] { (11, 3000), (11, 2500), (11, 1500), (11, 1000), (21, 2500) })
        {
            // An estimate is matched by model and by the amount as serialized, for example
            // "LoanModelId":11,"LoanAmount":1000.0. Any amount not in the list gets HttpTest's
            // empty default answer. For 2500, feesAmount is 2500 / 20 = 125.
            http.ForCallsTo(Api + "/application/loan/estimate").WithRequestBody($"*\"LoanModelId\":{model},\"LoanAmount\":{amount}.0*").RespondWithJson(new
            {
                loanModelId = model, amount, feesAmount = amount / 20m, paymentAmount = amount / 8m, apr = 99.5m, numberOfPayments = 13,
                firstDueDate = "2030-01-10", secondDueDate = "2030-01-24", payFrequencyWording = "Bi-Weekly",
                minimumDrawAmount = model == 21 ? 50 : 0, drawFeePercent = model == 21 ? 5 : 0, isPrePaidPrincipalSubtract = model == 21,
                feeSchedule = new[] { new { feeId = 100 + model, calculatedAmount = amount / 20m } }
            });
        }
        http.ForCallsTo(Api + "/loanmodel/ancillaryproducts/offer").WithRequestBody("*\"LoanModelId\":11*").RespondWithJson(new
        {
            headerText = "Protect your loan", descriptionText = "<p>Optional products.</p>", disclaimerText = "<small>Never required.</small>",
            products = new[] { new { headerText = "Loan Protection", fees = new[] { new { id = 901, name = "Loan Protection Plan" }, new { id = 902, name = "Loan Protection Plus" } } } }
        });
        http.ForCallsTo(Api + "/loanmodel/ancillaryproducts/offer").RespondWithJson(new { products = Array.Empty<object>() });
        http.ForCallsTo($"{Api}/application/{Id}/situate").RespondWithJson(new { resolvedStoreLocation = 1 });
        http.ForCallsTo(Api + "/System/GetRuleValues/*").RespondWithJson(new[] { new { rule = 1408, value = true } });
        http.ForCallsTo($"{Api}/company/configuration/support/{Id}/all").RespondWithJson(new { item1 = "5550102030", item2 = "help@lender.test", item3 = "https://lender.test" });
        http.ForCallsTo(Api + "/customerportal/company/configuration").RespondWithJson(new { configurations = Array.Empty<object>() });
        http.ForCallsTo(Api + "/CustomerPortal/Loans/Payments/Methods/LoanModels/*").RespondWithJson(new
        {
            isCardPaymentSupported = true,
            availablePaymentMethodList = new[] { new { paymentId = 1, paymentType = "BankAccount", paymentName = "First Bank", paymentAccountNumber = "000123456789" } }
        });
        http.ForCallsTo(Api + "/CustomerPortal/Customer/Loan/IsEligible").RespondWithJson(true);
        // The submit answer gives the e-sign address that the app navigates to, with its return
        // address appended.
        http.ForCallsTo(Submit).RespondWithJson(new { eSignUrl = ESignUrl, loanHeaderId = 9001 });
        http.ForCallsTo($"{Api}/LexisNexis/CheckSASLogForOTPResponse/{Id}").RespondWithJson(false);
        http.ForCallsTo(Api + "/CustomerPortal/Company/PreferredBankInformationProvider").RespondWithJson(new { value = "None" });
        http.ForCallsTo(Api + "/authenticate/handoff/create").RespondWithJson(new { handoffUrl = "http://portal.test/h/h1", token = "h1" });

        // Start prepares the session from the faked answers and sets the address before rendering,
        // so the App's router opens the offers page on its first render.
        await ctx.Start($"/loan-application/{Id}/offers");
        return ctx.Render<App>();
    }
}
