/*
 * Exercises the General section when its phone must be verified, with the whole App rendered
 * against a faked back-end. AnswerTheApplication serves a stored applicant and a configuration in
 * which General requires names, email and phone and offers phone verification, followed by an
 * Address section. The caller passes the customer-exists answer, which decides the path after
 * submit. Each test runs verification through its button, waits for the verified text, then
 * submits General and checks where the app goes.
 */
using Bunit;
using Flurl.Http;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// General with a phone that must be verified: a verified phone stays verified when the field loses
/// focus, and a known customer is sent to the prompt, which keeps its own address.
/// </summary>
public class GeneralSectionTests
{
    private const string Id = "5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50";
    private const string Api = TestApp.ApiUrl + "/api";

    [Fact]
    public async Task A_verified_phone_stays_verified_after_a_blur_and_General_continues()
    {
        using var ctx = new TestApp();
        // A customer who does not exist and has a complete mobile profile lets General continue to
        // Address.
        AnswerTheApplication(ctx.Http, "{\"exists\":false,\"isMobileProfileComplete\":true}");
        await ctx.Start($"/loan-application/{Id}/1");
        var app = ctx.Render<App>();

        // WaitForElements waits until the form has rendered its buttons, and Single fails unless
        // exactly one has this text.
        app.WaitForElements("#general-section-form button").Single(b => b.TextContent == "Begin the verification process now").Click();
        app.WaitForAssertion(() => Assert.Contains("Phone number is verified", app.Find("#general-section-form").TextContent));
        // The blur fires the phone field's lost-focus handling, after which the verified state
        // must still reach the saved application.
        app.Find("#primary-phone-number").Blur();
        app.Find("#general-section-form button[type=submit]").Click();

        app.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/1#address", Nav(ctx).Uri));
        // The saved POST body is parsed, and the first phone's IsVerified must be true for the
        // predicate to match.
        ctx.Http.ShouldHaveCalled($"{Api}/application/v2/{Id}").WithVerb(HttpMethod.Post)
            .With(call => JObject.Parse(call.RequestBody)["PrimaryApplicant"]!["PhoneNumbers"]![0]!["IsVerified"]!.Value<bool>());
    }

    [Fact]
    public async Task A_customer_who_must_call_gets_the_general_prompt_greeted_by_name()
    {
        using var ctx = new TestApp();
        // An existing customer who must call is not allowed to continue past General, so the
        // prompt path is taken instead.
        AnswerTheApplication(ctx.Http, "{\"exists\":true,\"mustCall\":true}");
        // Registered only for this test: the support phone the prompt shows.
        ctx.Http.ForCallsTo($"{Api}/company/configuration/support/{Id}/all").RespondWithJson(new { Phone = "5550102030" });
        await ctx.Start($"/loan-application/{Id}/1");
        var app = ctx.Render<App>();

        app.WaitForElements("#general-section-form button").Single(b => b.TextContent == "Begin the verification process now").Click();
        app.WaitForAssertion(() => Assert.Contains("Phone number is verified", app.Find("#general-section-form").TextContent));
        app.Find("#general-section-form button[type=submit]").Click();

        // The greeting uses the stored first name, which is also the last segment of the prompt
        // URL.
        app.WaitForAssertion(() => Assert.Contains("Hey Maria!", app.Markup));
        Assert.Equal($"http://localhost/errors/customer_exists_general_prompt/{Id}/Maria", Nav(ctx).Uri);
    }

    private static NavigationManager Nav(TestApp ctx) => ctx.Services.GetRequiredService<NavigationManager>();

    /// <summary>An application whose names, email and mobile phone are stored; the phone must be verified.</summary>
    private static void AnswerTheApplication(HttpTest http, string exists)
    {
        http.ForCallsTo($"{Api}/application/{Id}/Version").RespondWithJson(2);
        http.ForCallsTo($"{Api}/application/GetApplicationStatus/{Id}").RespondWithJson("InProgress");
        // The stored application answers GET only; a save is a POST and does not match this setup.
        http.ForCallsTo($"{Api}/application/v2/{Id}").WithVerb(HttpMethod.Get).RespondWithJson(new
        {
            PrimaryApplicant = new
            {
                FirstName = "Maria", LastName = "Stone", EmailAddress = "maria@example.com",
                PhoneNumbers = new[] { new { IsPrimary = true, Number = "2145550100", TypeId = 1 } }
            },
            CoBorrowers = Array.Empty<object>()
        });
        // US phone format, text messaging on and at most one borrower; Address follows General in
        // the list, and it is the section the first test expects to land on.
        http.ForCallsTo($"{Api}/application/{Id}/configuration").RespondWithJson(new
        {
            UseUsaPhoneFormat = true,
            IsTextMessagingEnabled = true,
            MaximumNumberOfBorrowers = 1,
            ApplicationSectionConfigurationModels = new object[]
            {
                new
                {
                    // General lists its five required fields first, then VerificationPhoneType as
                    // Optional with option 1, then the hidden rest; option 1, the phone's TypeId
                    // and the single option item's id all use the same value 1.
                    Section = "General",
                    IsVisible = true,
                    FieldConfigurations = "FirstName LastName Email Phone PhoneType".Split(' ').Select(f => new { Field = f, FieldVisibility = "Required", FieldOptions = Array.Empty<uint>() })
                        .Append(new { Field = "VerificationPhoneType", FieldVisibility = "Optional", FieldOptions = new uint[] { 1 } })
                        .Concat("MiddleName Suffix Birthdate SsnId ConfirmSsnId HeardAbout Military UserName Password ConfirmPassword".Split(' ')
                            .Select(f => new { Field = f, FieldVisibility = "Hidden", FieldOptions = Array.Empty<uint>() }))
                },
                new
                {
                    Section = "Address",
                    IsVisible = true,
                    FieldConfigurations = ("AddressType Address AddressLine2 City State Zip Ownership MortgageCoLandlord MortgageCoLandlordPhone MonthlyPayment "
                        + "LengthLivedHereYears LengthLivedHereMonths").Split(' ').Select(f => new { Field = f, FieldVisibility = "Optional" })
                }
            }
        });
        http.ForCallsTo($"{Api}/application/{Id}/consents/configuration").RespondWithJson(Array.Empty<object>());
        // Answered as raw text, so each test's JSON string decides the customer-exists outcome.
        http.ForCallsTo($"{Api}/application/{Id}/customer/exists").RespondWith(exists);
        // The PIN request reports success on every call, which lets the verification button reach
        // the verified state.
        http.ForCallsTo(Api + "/Communication/RequestPinByText").RespondWithJson(new { result = true, message = "SKIP" });
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        http.ForCallsTo(Api + "/options/classes/*").RespondWithJson(new[] { new { OptionItemId = 1, Item = "Mobile" } });
        http.ForCallsTo(Api + "/system/states").RespondWithJson(new { Items = new[] { new { stateId = 44, abbrev = "TX", state = "Texas" } } });
    }
}
