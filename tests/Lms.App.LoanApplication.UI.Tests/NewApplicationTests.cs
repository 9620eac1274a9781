/*
 * Drives the rendered App through a new applicant's first steps against a faked back-end, and also
 * calls the loan-application service directly for a stored co-borrower. Each test builds a fresh
 * TestApp and has AnswerTheBackEnd register canned replies on its HttpTest. It then calls Start
 * and either renders App or resolves the service, and asserts on the navigation URI, the rendered
 * inputs and the logged HTTP calls. AnswerTheBackEnd's parameters change only the borrower limit,
 * a stored co-borrower and text messaging. Section turns a space-separated "Field=Visibility" list
 * into one section configuration, and Json re-parses a logged request body so assertions can read
 * the posted JSON by path.
 */
using Bunit;
using Flurl.Http;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// The applicant's job from the first link: the application is created, its page opens at General,
/// Continue saves the section and moves to Address, and Back returns.
/// </summary>
public class NewApplicationTests
{
    /// <summary>
    /// The id the faked Create call returns; every per-application URL and every expected
    /// navigation address below is built from it.
    /// </summary>
    private static readonly Guid Id = Guid.Parse("5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50");
    private const string Api = TestApp.ApiUrl + "/api/application";

    [Fact]
    public async Task A_new_applicant_gets_an_application_fills_in_General_continues_to_Address_and_comes_back()
    {
        // Disposing the context also disposes its HttpTest, so canned replies and the call log end
        // with the test.
        using var ctx = new TestApp();
        // Replies are registered before Start and Render, so every call the app makes from its
        // first load finds a reply.
        AnswerTheBackEnd(ctx.Http);
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        // The query string holds the name and phone that the Create call is expected to post;
        // nothing is rendered yet, so this only sets the starting address.
        await ctx.Start("/loan-application/new?firstname=Ann&lastname=Lee&phone=2145550147");

        // Creation and the redirect finish asynchronously after this render, which is why the
        // checks below wait.
        var app = ctx.Render<App>();

        // WaitForAssertion retries until the URI shows the created id, page 1 and the #general
        // fragment, or times out.
        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#general", nav.Uri));
        // SelectToken returns null for a missing path, so a Create body without a first phone
        // entry fails the match rather than throwing.
        ctx.Http.ShouldHaveCalled(Api + "/v2/Create").WithVerb(HttpMethod.Post)
            .With(call => Json(call)["PrimaryApplicant"]!["FirstName"]!.ToString() == "Ann" && Json(call)["PrimaryApplicant"]!["LastName"]!.ToString() == "Lee"
                && Json(call).SelectToken("PrimaryApplicant.PhoneNumbers[0].Number")?.ToString() == "2145550147");

        // The stored names come back into General; a Hidden field does not show.
        app.WaitForAssertion(() => Assert.Equal("Ann", app.Find("#first-name").GetAttribute("value")));
        // Checked without waiting, because the first-name wait already proved that General has
        // rendered with the loaded data.
        Assert.Equal("Lee", app.Find("#last-name").GetAttribute("value"));
        // MiddleName is Hidden in AnswerTheBackEnd's General configuration, so no element with
        // that id is rendered at all.
        Assert.Empty(app.FindAll("#middle-name"));

        // Continue with the required email empty shows its message and saves nothing.
        app.Find("#general-section-form button[type=submit]").Click();
        // Email is Required and the loaded data has none, so validation stops the submit and shows
        // its message inside the form.
        app.WaitForAssertion(() => Assert.Contains("Please enter Email", app.Find("#general-section-form").TextContent));
        // The save is a POST to v2/{id}, and reading the call log directly shows none went out;
        // the GET to that URL does not count.
        Assert.DoesNotContain(ctx.Http.CallLog, call => call.Request.Verb == HttpMethod.Post && call.Request.Url.ToString() == $"{Api}/v2/{Id}");

        // Input raises the input event, so the bound value is updated before the second submit.
        app.Find("#email-address").Input("ann@example.com");
        app.Find("#general-section-form button[type=submit]").Click();

        // The page number stays 1; only the fragment moves from #general to #address.
        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#address", nav.Uri));
        // The save posts the whole primary applicant: the typed email together with the first name
        // that came from the stored data.
        ctx.Http.ShouldHaveCalled($"{Api}/v2/{Id}").WithVerb(HttpMethod.Post)
            .With(call => Json(call)["PrimaryApplicant"]!["EmailAddress"]!.ToString() == "ann@example.com"
                && Json(call)["PrimaryApplicant"]!["FirstName"]!.ToString() == "Ann");

        // Address is now the open section; Back returns to General with the typed email kept.
        app.WaitForElement("#address");
        // Single fails if Address renders no Back button or more than one.
        app.FindAll("button").Single(button => button.TextContent == "Back").Click();
        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#general", nav.Uri));
        // The canned GET reply has no email, so this value can only come from what was typed and
        // kept in the app's state.
        app.WaitForAssertion(() => Assert.Equal("ann@example.com", app.Find("#email-address").GetAttribute("value")));
    }

    [Fact]
    public async Task A_stored_co_borrower_loads_its_own_values_and_saves_the_vehicle_section_without_a_vehicle_list()
    {
        using var ctx = new TestApp();
        // The anonymous co-borrower becomes the single entry of CoBorrowers in the GET reply.
        AnswerTheBackEnd(ctx.Http, coBorrower: new { FirstName = "Omar", LastName = "Reyes" });
        // Starting at the root only prepares the session; this test renders no component and works
        // through the service.
        await ctx.Start("/");
        var service = ctx.Services.GetRequiredService<Core.LoanApplicationService>();

        // Load reads the canned v2 GET reply and builds the primary application and the
        // co-borrower's application from it.
        var application = await service.Load(Id, CancellationToken.None);

        // Each person loads with their own stored values.
        Assert.Equal("Ann", application.GeneralSection.Data.FirstName);
        // The co-borrower's first name comes from its own CoBorrowers entry, not from
        // PrimaryApplicant.
        Assert.Equal("Omar", application.CoborrowerApplication.GeneralSection.Data.FirstName);
        // Add Applicant makes the co-borrower borrower 2; its consents are saved from its own copy,
        // which has no vehicles and so no consents to save.
        await service.SaveSelectedConsents(application, Model.ApplicationSectionType.VehiclePropertyInformation, 2, CancellationToken.None);
        // The co-borrower's vehicle list is empty, so there is nothing to select consents from.
        Assert.Empty(application.CoborrowerApplication.VehiclePropertySectionData);
        // The wildcard matches any consents section path, so no consent save went out for any
        // section.
        ctx.Http.ShouldNotHaveCalled($"{Api}/{Id}/consents/section/*");
        // The co-borrower's ticked General consents are saved under borrower 2, not over the borrower's.
        application.CoborrowerApplication.GeneralSection.Data.SelectedConsentDocumentIds = [5];
        // General is section 1: ids [5] for borrower 2 post "[5]" to
        // consents/section/1/borrower/2/select.
        await service.SaveSelectedConsents(application, Model.ApplicationSectionType.General, 2, CancellationToken.None);
        ctx.Http.ShouldHaveCalled($"{Api}/{Id}/consents/section/1/borrower/2/select").WithRequestBody("[5]");
    }

    [Theory]
    [InlineData("Continue")]
    [InlineData("Begin the verification process now")]
    public async Task Add_Applicant_opens_an_empty_General_and_saves_the_second_persons_own_values(string save)
    {
        using var ctx = new TestApp();
        // Two borrowers leave room for a co-borrower after the first save, and text messaging is
        // switched on in the configuration for both rows.
        AnswerTheBackEnd(ctx.Http, maximumBorrowers: 2, textMessaging: true);
        // Opens the existing application directly, so no Create call is made.
        await ctx.Start($"/loan-application/{Id}/1");
        var app = ctx.Render<App>();
        app.WaitForAssertion(() => Assert.Equal("Ann", app.Find("#first-name").GetAttribute("value")));
        // Email is Required, so the primary's Continue only saves once it is filled.
        app.Find("#email-address").Input("ann@example.com");
        app.Find("#general-section-form button[type=submit]").Click();

        // WaitForElements retries until the button exists, since Add Applicant appears only after
        // the save finishes.
        app.WaitForElements("button").Single(button => button.TextContent == "Add Applicant").Click();

        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#general", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        // GetAttribute returns null when the value attribute is absent, and the ?? "" lets
        // Assert.Empty accept either absent or empty.
        Assert.Empty(app.Find("#first-name").GetAttribute("value") ?? "");
        Assert.Empty(app.Find("#email-address").GetAttribute("value") ?? "");
        app.Find("#first-name").Input("Omar");
        app.Find("#last-name").Input("Reyes");
        app.Find("#email-address").Input("omar@example.com");
        // The primary has registered; the co-borrower gives their own SSN (typed through the input mask's script).
        foreach (var ssn in app.FindComponents<Components.Input.PatternMaskedFormInputText>().Where(input => input.Instance.Id.EndsWith("ssn")))
            await ssn.InvokeAsync(() => ssn.Instance.OnValueChanged("614908123"));
        // A mobile phone is verified by a texted code; the application is saved before the code page opens.
        if (save != "Continue")
        {
            // Single fails unless exactly one masked input has the primary-phone-number id.
            var phone = app.FindComponents<Components.Input.PatternMaskedFormInputText>().Single(input => input.Instance.Id == "primary-phone-number");
            // InvokeAsync runs the change on the renderer's dispatcher, so the value update and
            // the re-render happen as in the browser.
            await phone.InvokeAsync(() => phone.Instance.OnValueChanged("2145567397"));
            // Option id 1 is "Mobile" in the options reply from AnswerTheBackEnd.
            app.Find("#primary-phone-type").Change("1");
        }
        // The row's button text picks the save path: plain Continue, or the verification button.
        app.WaitForElements("#general-section-form button").Single(button => button.TextContent == save).Click();

        // Both paths must end in the same post, with the second person's own values in
        // CoBorrowers[0] rather than over PrimaryApplicant.
        app.WaitForAssertion(() => ctx.Http.ShouldHaveCalled($"{Api}/v2/{Id}").WithVerb(HttpMethod.Post)
            .With(call => Json(call).SelectToken("CoBorrowers[0].FirstName")?.ToString() == "Omar"
                && Json(call).SelectToken("CoBorrowers[0].EmailAddress")?.ToString() == "omar@example.com"
                && Json(call).SelectToken("CoBorrowers[0].SSN")?.ToString() == "614908123"));
    }

    /// <summary>
    /// The body is parsed again on every call; a body that is not JSON makes JObject.Parse throw
    /// inside the With predicate.
    /// </summary>
    private static JObject Json(FlurlCall call) => JObject.Parse(call.RequestBody);

    /// <summary>
    /// What the back-end holds right after the application is created: the names from the link, and
    /// a configuration with General and Address visible.
    /// </summary>
    private static void AnswerTheBackEnd(HttpTest http, int maximumBorrowers = 1, object? coBorrower = null, bool textMessaging = false)
    {
        // Create replies with the bare id serialized as JSON.
        http.ForCallsTo(Api + "/v2/Create").RespondWithJson(Id);
        http.ForCallsTo($"{Api}/{Id}/Version").RespondWithJson(2);
        http.ForCallsTo($"{Api}/GetApplicationStatus/{Id}").RespondWithJson("InProgress");
        // Only the GET is given the stored data; the save posts to the same URL do not receive
        // this reply.
        http.ForCallsTo($"{Api}/v2/{Id}").WithVerb(HttpMethod.Get)
            .RespondWithJson(new { PrimaryApplicant = new { FirstName = "Ann", LastName = "Lee" }, CoBorrowers = coBorrower is null ? Array.Empty<object>() : new[] { coBorrower } });
        http.ForCallsTo($"{Api}/{Id}/configuration").RespondWithJson(new
        {
            UseUsaPhoneFormat = true,
            IsTextMessagingEnabled = textMessaging,
            MaximumNumberOfBorrowers = maximumBorrowers,
            ApplicationSectionConfigurationModels = new[]
            {
                Section("General", "FirstName=Required LastName=Required Email=Required MiddleName=Hidden Suffix=Optional Phone=Optional "
                    + "PhoneType=Optional VerificationPhoneType=Optional Birthdate=Optional SsnId=Optional ConfirmSsnId=Optional "
                    + "HeardAbout=Optional Military=Optional UserName=Optional Password=Optional ConfirmPassword=Optional"),
                Section("Address", "AddressType=Optional Address=Required AddressLine2=Optional City=Required State=Required Zip=Required "
                    + "Ownership=Optional MortgageCoLandlord=Hidden MortgageCoLandlordPhone=Hidden MonthlyPayment=Optional "
                    + "LengthLivedHereYears=Optional LengthLivedHereMonths=Optional"),
            }
        });
        // An empty consent configuration, so no consent documents come with any section.
        http.ForCallsTo($"{Api}/{Id}/consents/configuration").RespondWithJson(Array.Empty<object>());
        // Exists false means a new customer, so registration can go ahead.
        http.ForCallsTo($"{Api}/{Id}/customer/exists").RespondWithJson(new { Exists = false });
        // Register replies with plain text, not JSON.
        http.ForCallsTo($"{Api}/{Id}/customer/register").RespondWith("token");
        http.ForCallsTo(TestApp.ApiUrl + "/api/Communication/RequestPinByText").RespondWithJson(new { result = true, message = "Sent" });
        http.ForCallsTo($"{Api}/{Id}/eligibility/checkeligibility").RespondWithJson(new { IsEligible = true });
        // Every feature flag reads false here; PreQualificationTests answers them true.
        http.ForCallsTo(TestApp.ApiUrl + "/api/System/GetFeatureFlag/*").RespondWithJson(false);
        // The wildcard answers every option class with the same two items.
        http.ForCallsTo(TestApp.ApiUrl + "/api/options/classes/*").RespondWithJson(new[] { new { OptionItemId = 1, Item = "Mobile" }, new { OptionItemId = 2, Item = "Home" } });
        http.ForCallsTo(TestApp.ApiUrl + "/api/system/states").RespondWithJson(new { Items = new[] { new { stateId = 1, abbrev = "TX", state = "Texas" } } });
    }

    /// <summary>
    /// Example: "Email=Required" becomes Field "Email" with FieldVisibility "Required"; tokens must
    /// be Name=Visibility separated by single spaces, and only VerificationPhoneType gets the
    /// option list [1].
    /// </summary>
    private static object Section(string name, string fields) => new
    {
        Section = name,
        IsVisible = true,
        FieldConfigurations = fields.Split(' ').Select(f => f.Split('='))
            .Select(f => new { Field = f[0], FieldVisibility = f[1], FieldOptions = f[0] == "VerificationPhoneType" ? new uint[] { 1 } : Array.Empty<uint>() })
    };
}
