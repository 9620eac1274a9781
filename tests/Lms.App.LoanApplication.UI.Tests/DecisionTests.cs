/*
 * Drives the completion page and the decline page against faked back-end answers recorded by the
 * TestApp's Flurl HttpTest, then checks the URL the navigation manager ends on and which API calls
 * were made. Each test builds its own TestApp and registers its answers before starting and
 * rendering. The decision tests share AnswerTheDecision for an in-progress, fraud-approved
 * back-end, and AssertCalledOnlyFor turns the expected destination into checks on the calls that
 * only one outcome makes.
 */
using Bunit;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// The decision after the last section: the complete page runs the fraud check and the credit
/// decision and sends the applicant to the offers, the decline or the error page; the decline page
/// opens the decision letter.
/// </summary>
public class DecisionTests
{
    /// <summary>
    /// One fixed application id, used both in the faked URLs and in the expected navigation
    /// targets, so the two always agree.
    /// </summary>
    private const string Id = "5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50";
    private const string Api = TestApp.ApiUrl + "/api";

    /// <summary>
    /// Each row pairs an initialSubmit body with the page it must lead to: approved goes to offers,
    /// not approved goes to decline, and isError goes to the error page whatever isApproved says.
    /// </summary>
    [Theory]
    [InlineData("{\"isError\":false,\"isApproved\":true,\"errorMessage\":null}", "offers")]
    [InlineData("{\"isError\":false,\"isApproved\":false,\"errorMessage\":null}", "decline")]
    [InlineData("{\"isError\":true,\"isApproved\":false,\"errorMessage\":\"The application was withdrawn.\"}", "error")]
    public async Task Completing_the_application_goes_where_the_decision_says(string submitAnswer, string destination)
    {
        using var ctx = new TestApp();
        AnswerTheDecision(ctx.Http, submitAnswer);
        await ctx.Start($"/loan-application/{Id}/complete");

        // The page alone, without the router, so the page it sends to is not itself run.
        var page = ctx.Render<Pages.CompleteApplication>(p => p.Add(c => c.ApplicationId, Guid.Parse(Id)));

        // WaitForAssertion retries until the navigation has happened, because the destination is
        // reached asynchronously after the render.
        page.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/{destination}", Nav(ctx).Uri));
        // Sync, fraud check and initial submit are expected on every outcome; only the two
        // follow-up calls checked below differ between rows.
        ctx.Http.ShouldHaveCalled($"{Api}/application/{Id}/customer/sync").WithVerb(HttpMethod.Post);
        ctx.Http.ShouldHaveCalled($"{Api}/customerIdentity/{Id}/verifyPotentialFraud").WithVerb(HttpMethod.Post);
        ctx.Http.ShouldHaveCalled($"{Api}/application/{Id}/initialSubmit").WithVerb(HttpMethod.Post);
        // Only approval posts updateworkflow and only decline posts the decision email; for the
        // error row neither URL may be called at all.
        AssertCalledOnlyFor(ctx.Http, destination == "offers", $"{Api}/customerIdentity/{Id}/updateworkflow");
        AssertCalledOnlyFor(ctx.Http, destination == "decline", $"{Api}/application/{Id}/decision/email");
    }

    [Fact]
    public async Task An_application_already_complete_goes_to_its_offers_without_being_submitted_again()
    {
        using var ctx = new TestApp();
        // Registered before AnswerTheDecision adds its InProgress status, and the test depends on
        // this Complete answer being the one matched.
        ctx.Http.ForCallsTo($"{Api}/application/GetApplicationStatus/{Id}").RespondWithJson("Complete");
        AnswerTheDecision(ctx.Http, "{\"isError\":false,\"isApproved\":true,\"errorMessage\":null}");
        await ctx.Start($"/loan-application/{Id}/complete");

        var page = ctx.Render<Pages.CompleteApplication>(p => p.Add(c => c.ApplicationId, Guid.Parse(Id)));

        page.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/offers", Nav(ctx).Uri));
        // A complete application must skip both sync and submit, so the approved submit answer set
        // up by the helper goes unused.
        ctx.Http.ShouldNotHaveCalled($"{Api}/application/{Id}/customer/sync");
        ctx.Http.ShouldNotHaveCalled($"{Api}/application/{Id}/initialSubmit");
    }

    [Fact]
    public async Task Download_document_on_the_decline_page_opens_the_decision_letter()
    {
        using var ctx = new TestApp();
        // The u8 literal gives the UTF-8 bytes of a short PDF-like text, and ToArray copies them
        // into the byte[] the assertions compare against.
        var pdf = "%PDF-1.4 decision letter"u8.ToArray();
        // A factory supplies a new ByteArrayContent for each matching GET.
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/decision/document").WithVerb(HttpMethod.Get)
            .RespondWith(() => new ByteArrayContent(pdf));
        // Every feature flag is off here, unlike the decision tests, where flag 1 is on.
        ctx.Http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        await ctx.Start($"/loan-application/{Id}/decline");

        // The whole App is rendered here, so the router shows the decline page for the started
        // URL.
        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Contains("Download document", app.Markup));
        // Single fails if the page shows no button, or more than one, whose trimmed text is
        // exactly this.
        app.FindAll("button").Single(button => button.TextContent.Trim() == "Download document").Click();

        ctx.Http.ShouldHaveCalled($"{Api}/application/{Id}/decision/document").WithVerb(HttpMethod.Get);
        // The JS call follows the download asynchronously, so it is awaited, and exactly one
        // invocation is required.
        app.WaitForAssertion(() => Assert.Single(ctx.JSInterop.Invocations["openFileFromByteArrayInNewTab"]));
        // The opener must receive the file bytes as its only argument; IsType fails if they arrive
        // as anything but byte[].
        var opened = Assert.IsType<byte[]>(ctx.JSInterop.Invocations["openFileFromByteArrayInNewTab"].Single().Arguments.Single());
        Assert.Equal(pdf.Length, opened.Length);
        Assert.Equal(pdf, opened);
    }

    /// <summary>
    /// The back-end of an application in progress that passes the fraud check: the new offers page
    /// flag (1) is on, the Blazor portal flag (5) off, and the initial submit answers as given.
    /// </summary>
    private static void AnswerTheDecision(HttpTest http, string submitAnswer)
    {
        // Flag 1 is registered ahead of the wildcard below, which answers false for every other
        // flag.
        http.ForCallsTo(Api + "/System/GetFeatureFlag/1").RespondWithJson(true);
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        http.ForCallsTo($"{Api}/application/GetApplicationStatus/{Id}").RespondWithJson("InProgress");
        // Sync and the decision email answer with an empty body.
        http.ForCallsTo($"{Api}/application/{Id}/customer/sync").RespondWith("");
        http.ForCallsTo($"{Api}/customerIdentity/{Id}/verifyPotentialFraud").RespondWithJson("Approve");
        http.ForCallsTo($"{Api}/customerIdentity/{Id}/updateworkflow").RespondWithJson("Approve");
        // RespondWith sends the row's JSON text unchanged, so each theory row controls the
        // decision outcome.
        http.ForCallsTo($"{Api}/application/{Id}/initialSubmit").RespondWith(submitAnswer);
        http.ForCallsTo($"{Api}/application/{Id}/decision/email").RespondWith("");
    }

    /// <summary>
    /// Turns a yes/no expectation into a check that the URL was POSTed to, or into a check that no
    /// call with any verb reached it.
    /// </summary>
    private static void AssertCalledOnlyFor(HttpTest http, bool expected, string url)
    {
        if (expected) http.ShouldHaveCalled(url).WithVerb(HttpMethod.Post);
        else http.ShouldNotHaveCalled(url);
    }

    private static NavigationManager Nav(TestApp ctx) => ctx.Services.GetRequiredService<NavigationManager>();
}
