/*
 * Starts the app at each entry URL and follows where the router and the entry pages send the
 * visitor, with every back-end answer faked through the TestApp's Flurl HttpTest. Most tests first
 * register the endpoint that decides the entry and then call AnswerTheLandingPages, so that the
 * page they land on can load. Some answers are registered before the helper, such as the store
 * personnel's and the dealer's application, and the tests rely on those being the ones matched.
 * Assertions check the final URL, the markup, the stored sign-in values and the API calls made.
 * Section builds the section configurations that decide which fields a landing page shows.
 */
using Bunit;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// The ways into the app: a handoff sign-in, a launch link, the portal, a QR code, and an
/// information page with the lender's support contacts.
/// </summary>
public class EntryPointTests
{
    private const string Id = "5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50";
    private const string Api = TestApp.ApiUrl + "/api";

    [Fact]
    public async Task A_known_handoff_token_signs_in_and_lands_on_its_target_page()
    {
        using var ctx = new TestApp();
        AnswerTheLandingPages(ctx.Http);
        // The handoff answer supplies user, token, target page and user kind; the target carries
        // no fragment, so the expected #general comes from the app, not from this answer.
        ctx.Http.ForCallsTo(Api + "/authenticate/handoff/abc").RespondWithJson(new
        {
            username = "ann", token = "jwt-1", targetRelativePage = $"loan-application/{Id}/1", userKind = "Applicant"
        });
        await ctx.Start("/h/abc");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#general", Nav(ctx).Uri));
        // Each localStorage.setItem call is reduced to its argument array of key and value; xUnit
        // compares these arrays by content, so the order of the writes does not matter.
        var stored = ctx.JSInterop.Invocations["localStorage.setItem"].Select(i => i.Arguments.ToArray()).ToList();
        Assert.Contains(new object[] { "jwt", "jwt-1" }, stored);
        Assert.Contains(new object[] { "username", "ann" }, stored);
        Assert.Contains(new object[] { "userkind", "Applicant" }, stored);
    }

    [Fact]
    public async Task An_unknown_handoff_token_lands_on_handoff_failed_without_signing_in()
    {
        using var ctx = new TestApp();
        // The back-end answers the unknown token with a JSON null body.
        ctx.Http.ForCallsTo(Api + "/authenticate/handoff/old").RespondWith("null");
        await ctx.Start("/h/old");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal("http://localhost/errors/handoff_failed", Nav(ctx).Uri));
        app.WaitForAssertion(() => Assert.Contains("Handoff failed", app.Markup));
        // No sign-in value of any kind may have been written to local storage.
        Assert.Empty(ctx.JSInterop.Invocations["localStorage.setItem"]);
    }

    /// <summary>
    /// Each launch action type maps to one destination: PreQualification to section 12, Continue to
    /// section 1, Login to the customer-exists prompt for this application, and Error to the
    /// no-access page.
    /// </summary>
    [Theory]
    [InlineData("PreQualification", "loan-application/" + Id + "/12#prequalification")]
    [InlineData("Continue", "loan-application/" + Id + "/1#general")]
    [InlineData("Login", "errors/customer_exists_general_prompt/" + Id)]
    [InlineData("Error", "errors/no-access")]
    public async Task A_launch_link_goes_where_the_launch_action_says(string action, string destination)
    {
        using var ctx = new TestApp();
        AnswerTheLandingPages(ctx.Http);
        // Only the type property of the launch action answer is supplied.
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/launch_actions").RespondWithJson(new { type = action });
        await ctx.Start($"/launch/{Id}");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal("http://localhost/" + destination, Nav(ctx).Uri));
    }

    /// <summary>
    /// The portal's verify endpoint answers a bare boolean; true opens section 1 and false leads to
    /// no-access.
    /// </summary>
    [Theory]
    [InlineData(true, "loan-application/" + Id + "/1#general")]
    [InlineData(false, "errors/no-access")]
    public async Task Arriving_from_the_portal_opens_the_application_only_with_access(bool access, string destination)
    {
        using var ctx = new TestApp();
        AnswerTheLandingPages(ctx.Http);
        ctx.Http.ForCallsTo($"{Api}/customerportal/customer/application/{Id}/verify").RespondWithJson(access);
        await ctx.Start($"/validate-from-portal/{Id}");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal("http://localhost/" + destination, Nav(ctx).Uri));
    }

    [Fact]
    public async Task Store_personnel_opening_a_customers_application_stay_signed_in_on_it()
    {
        using var ctx = new TestApp();
        ctx.Http.ForCallsTo(Api + "/authenticate/handoff/s1").RespondWithJson(new
        {
            username = "sam", token = "jwt-s", targetRelativePage = $"loan-application/{Id}/1", userKind = "StorePersonnel"
        });
        // Registered ahead of AnswerTheLandingPages, so this application with a customer id is the
        // one returned instead of the helper's first-name-only version.
        ctx.Http.ForCallsTo($"{Api}/application/v2/{Id}")
            .RespondWithJson(new { PrimaryApplicant = new { CustomerId = 7, FirstName = "Ann" }, CoBorrowers = Array.Empty<object>() });
        ctx.Http.ForCallsTo($"{Api}/customerportal/refinance/checkForLoan/{Id}").RespondWithJson(0);
        AnswerTheLandingPages(ctx.Http);
        await ctx.Start("/h/s1");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#general", Nav(ctx).Uri));
        // Besides landing on the application, the session context must still report a signed-in
        // user.
        Assert.True(ctx.Services.GetRequiredService<Core.SessionContext>().IsAuthenticated);
    }

    [Fact]
    public async Task A_new_application_from_the_portal_opens_at_its_start_section_pre_qualification()
    {
        using var ctx = new TestApp();
        AnswerTheLandingPages(ctx.Http);
        // Only a POST to the application endpoint is answered, and its JSON answer is the new id,
        // which must then appear in the target URL.
        ctx.Http.ForCallsTo(Api + "/customerportal/customer/application").WithVerb(HttpMethod.Post).RespondWithJson(Guid.Parse(Id));
        // The trailing 12 is the section the new application opens at, the same number the
        // PreQualification launch action leads to.
        await ctx.Start("/validate-from-portal/new/12");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/12#prequalification", Nav(ctx).Uri));
        // Waiting for the first-name input shows that the PreQualification section rendered, since
        // its configuration shows only PreQualFirstName.
        app.WaitForElement("#prequal-first-name");
    }

    [Fact]
    public async Task A_dealer_who_answers_Yes_texts_the_applicant_the_link_and_returns_to_the_retail_portal()
    {
        using var ctx = new TestApp();
        ctx.Http.ForCallsTo(Api + "/authenticate/handoff/d1").RespondWithJson(new
        {
            username = "dana", token = "jwt-d", targetRelativePage = $"loan-application/{Id}/1#loanapplicationlink", userKind = "Dealer"
        });
        // The primary phone is stored formatted, while the text request must carry only its
        // digits.
        ctx.Http.ForCallsTo($"{Api}/application/v2/{Id}").WithVerb(HttpMethod.Get).RespondWithJson(new
        {
            PrimaryApplicant = new { CustomerId = 7, FirstName = "Ann", PhoneNumbers = new[] { new { IsPrimary = true, Number = "(214) 555-0100" } } },
            CoBorrowers = Array.Empty<object>()
        });
        // Only General and LoanApplicationLink are configured, so the dealer's
        // #loanapplicationlink target has its own section to show.
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/configuration").RespondWithJson(new
        {
            ApplicationSectionConfigurationModels = new[]
            {
                Section("General", "FirstName", "MiddleName LastName Suffix Email Phone PhoneType VerificationPhoneType Birthdate SsnId "
                    + "ConfirmSsnId HeardAbout Military UserName Password ConfirmPassword"),
                Section("LoanApplicationLink", "LoanApplicationLink", "")
            }
        });
        ctx.Http.ForCallsTo($"{Api}/customerportal/customer/application/{Id}/verify").RespondWithJson(true);
        ctx.Http.ForCallsTo($"{Api}/customerportal/refinance/checkForLoan/{Id}").RespondWithJson(0);
        // The access URI is the path the text message must contain.
        ctx.Http.ForCallsTo($"{Api}/RetailPortal/Application/{Id}").RespondWithJson(new { customerPortalAccessUri = "/applications/" + Id });
        // The location's phone and the partner's company name both have to appear in the message
        // body.
        ctx.Http.ForCallsTo(Api + "/RetailPortal/User/0/locations").RespondWithJson(new { count = 1, items = new[] { new { phone = "(555) 010-4040" } } });
        ctx.Http.ForCallsTo(Api + "/RetailPortal/Partner").RespondWithJson(new { count = 1, items = new[] { new { companyName = "Harbor Auto Sales" } } });
        ctx.Http.ForCallsTo(Api + "/Communication/TextApplicationLink").RespondWithJson(new { result = true });
        AnswerTheLandingPages(ctx.Http);
        await ctx.Start("/h/d1");

        var app = ctx.Render<App>();

        // Changing the element whose id ends in _True to True records the Yes answer before the
        // section form is submitted.
        app.WaitForElement("#send-loan-app-link_True").Change("True");
        app.Find("#loan-app-link-section-form button[type=submit]").Click();

        // Once the link is sent, the dealer leaves for the retail portal home rather than going to
        // another section.
        app.WaitForAssertion(() => Assert.Equal("http://retail.test/home", Nav(ctx).Uri));
        // The answer is saved with the application, so it outlasts a reload (the consents' signing page).
        ctx.Http.ShouldHaveCalled($"{Api}/application/v2/{Id}").WithVerb(HttpMethod.Post)
            .WithRequestBody("*\"LoanApplicationLink\":{\"LoanApplicationLink\":true}*");
        // The text request is checked piece by piece: the phone reduced to the ten digits
        // 2145550100, the partner's company name, the application's access path and the location's
        // phone.
        ctx.Http.ShouldHaveCalled(Api + "/Communication/TextApplicationLink").WithVerb(HttpMethod.Post).With(call =>
            call.RequestBody.Contains("\"PhoneNumber\":\"2145550100\"") && call.RequestBody.Contains("complete your Harbor Auto Sales loan application")
            && call.RequestBody.Contains($"/applications/{Id}") && call.RequestBody.Contains("Call (555) 010-4040"));
    }

    [Fact]
    public async Task An_unknown_QR_code_creates_nothing_and_shows_the_lenders_configured_text()
    {
        using var ctx = new TestApp();
        // A false answer for code X marks it as unknown.
        ctx.Http.ForCallsTo(Api + "/application/qrcodes/X").RespondWithJson(false);
        // The lender's message has {0} and {1} placeholders, filled from the company
        // configuration's support number and support URL.
        ctx.Http.ForCallsTo(Api + "/application/qrcodes/config")
            .RespondWithJson(new { qrCodeInvalidEnglish = "Code not known. Call {0} or visit {1}." });
        ctx.Http.ForCallsTo(Api + "/customerportal/company/configuration")
            .RespondWithJson(new { supportNumber = "5550102030", supportUrl = "help.test" });
        await ctx.Start("/loan-application/new?qr=X");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal("http://localhost/errors/unknown_qr_code", Nav(ctx).Uri));
        app.WaitForAssertion(() => Assert.Contains(
            "Code not known. Call 5550102030 or visit <a href=\"https://help.test\">help.test</a>.", app.Find(".col-6").InnerHtml));
        // No logged call may go to a URL containing /v2/Create, so no application was created for
        // the unknown code.
        Assert.DoesNotContain(ctx.Http.CallLog, call => call.Request.Url.ToString().Contains("/v2/Create"));
    }

    [Fact]
    public async Task The_configuration_not_found_page_shows_the_support_phone_formatted()
    {
        using var ctx = new TestApp();
        // Only item1, the support phone, is asserted on: the ten stored digits 5550102030 must
        // show as (555) 010-2030.
        ctx.Http.ForCallsTo(Api + "/company/configuration/support")
            .RespondWithJson(new { item1 = "5550102030", item2 = "help@lender.test", item3 = "https://lender.test" });
        await ctx.Start("/errors/loan-app-config-notfound");

        var app = ctx.Render<App>();

        app.WaitForAssertion(() => Assert.Equal(
            "We could not find this loan application. Please call (555) 010-2030 for assistance.", app.Find(".col-6 p").TextContent));
    }

    /// <summary>
    /// What the pages these entries lead to ask for: an application whose General and
    /// PreQualification sections show only the first name, and the customer-exists prompt's
    /// support contacts and feature flag.
    /// </summary>
    private static void AnswerTheLandingPages(HttpTest http)
    {
        // The application reports version 2, and its data is served from the v2 endpoint below.
        http.ForCallsTo($"{Api}/application/{Id}/Version").RespondWithJson(2);
        http.ForCallsTo($"{Api}/application/GetApplicationStatus/{Id}").RespondWithJson("InProgress");
        // Only the first name is filled, the one field the sections below show.
        http.ForCallsTo($"{Api}/application/v2/{Id}")
            .RespondWithJson(new { PrimaryApplicant = new { FirstName = "Ann" }, CoBorrowers = Array.Empty<object>() });
        http.ForCallsTo($"{Api}/application/{Id}/configuration").RespondWithJson(new
        {
            ApplicationSectionConfigurationModels = new[]
            {
                Section("General", "FirstName", "MiddleName LastName Suffix Email Phone PhoneType VerificationPhoneType Birthdate SsnId "
                    + "ConfirmSsnId HeardAbout Military UserName Password ConfirmPassword"),
                Section("PreQualification", "PreQualFirstName", "PreQualMiddleName PreQualLastName PreQualSuffix PreQualPhone PreQualPhoneType "
                    + "PreQualVerificationPhoneType PreQualBirthDate PreQualSsn PreQualSsnLast4 PreQualStateOfResidence PreQualEmailAddress "
                    + "PreQualMonthlyIncome PreQualNetPay PreQualIdType PreQualStateInId PreQualIdNumber PreQualConfirmIdNumber "
                    + "PreQualPartnerCustomerId PreQualPurposeOfLoan PreQualReferralCodePromoCode PreQualRequestedLoanAmount"),
            }
        });
        // No consents are configured, so the list is empty.
        http.ForCallsTo($"{Api}/application/{Id}/consents/configuration").RespondWithJson(Array.Empty<object>());
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        // Every option class gets the same single item, Mobile with id 1.
        http.ForCallsTo(Api + "/options/classes/*").RespondWithJson(new[] { new { OptionItemId = 1, Item = "Mobile" } });
        http.ForCallsTo(Api + "/system/states").RespondWithJson(new { Items = new[] { new { stateId = 1, abbrev = "TX", state = "Texas" } } });
        // Only item1, the support phone, is supplied for the customer-exists prompt.
        http.ForCallsTo($"{Api}/company/configuration/support/{Id}/all").RespondWithJson(new { item1 = "5550102030" });
    }

    /// <summary>
    /// Builds one visible section whose first field is Optional and whose other fields, split from
    /// a space-separated list, are Hidden; RemoveEmptyEntries means an empty list adds none, so
    /// Section("LoanApplicationLink", "LoanApplicationLink", "") has exactly one field.
    /// </summary>
    private static object Section(string name, string shown, string hidden) => new
    {
        Section = name,
        IsVisible = true,
        FieldConfigurations = hidden.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(field => new { Field = field, FieldVisibility = "Hidden" })
            .Prepend(new { Field = shown, FieldVisibility = "Optional" })
    };

    private static NavigationManager Nav(TestApp ctx) => ctx.Services.GetRequiredService<NavigationManager>();
}
