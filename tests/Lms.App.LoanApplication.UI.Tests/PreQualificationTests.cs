/*
 * Runs the pre-qualification form and the phone-verification page against canned back-end replies.
 * The theory renders App at section 12 of an existing application and submits the prefilled
 * prequal form. Depending on the customer-exists reply, it checks where navigation ends and
 * whether registration was called. The fact renders the verification page alone, with two
 * VerifyPin replies chosen by the posted pin. AnswerThePrequalApplication supplies the stored
 * prequal names and a configuration in which only the prequal first name, last name and email are
 * required.
 */
using Bunit;
using Flurl.Http;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// Pre-qualification and phone verification: the prequal Submit registers a new customer and moves
/// on to General, or sends a known one to the customer-exists prompt; the verification page
/// rejects a wrong code and returns to the section with the right one.
/// </summary>
public class PreQualificationTests
{
    /// <summary>
    /// Kept as a string constant so it can be joined into the constant InlineData destinations.
    /// </summary>
    private const string Id = "5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50";
    /// <summary>
    /// The prefix stops at /api, so each call below spells out its controller path.
    /// </summary>
    private const string Api = TestApp.ApiUrl + "/api";

    /// <summary>
    /// Each row pairs a raw customer-exists body with the path expected after Submit; for example,
    /// exists with canRegister leads to the register prompt path ending in the id and the prequal
    /// first name.
    /// </summary>
    [Theory]
    [InlineData("{\"exists\":false}", "loan-application/" + Id + "/1#general")]
    [InlineData("{\"exists\":true,\"canRegister\":true}", "errors/customer_exists_register_prompt/" + Id + "/Lena")]
    [InlineData("{\"exists\":true,\"canLogin\":true}", "errors/customer_exists_login_prompt/" + Id + "/Lena")]
    public async Task Submitting_the_prequalification_goes_on_to_General_or_to_the_customer_exists_prompt(string exists, string destination)
    {
        using var ctx = new TestApp();
        AnswerThePrequalApplication(ctx.Http);
        // Registered after the shared replies and sent as raw text, so the lower-case names in the
        // rows are exactly what the app reads.
        ctx.Http.ForCallsTo($"{Api}/application/{Id}/customer/exists").RespondWith(exists);
        // Page 12 opens the prequalification section, matching the #prequalification address the
        // verification test returns to.
        await ctx.Start($"/loan-application/{Id}/12");

        var app = ctx.Render<App>();

        // Waiting for the loaded first name makes sure the stored prequal data is in the form
        // before Submit.
        app.WaitForAssertion(() => Assert.Equal("Lena", app.Find("#prequal-first-name").GetAttribute("value")));
        app.Find("#prequalification-section-form button[type=submit]").Click();

        app.WaitForAssertion(() => Assert.Equal("http://localhost/" + destination, Nav(ctx).Uri));
        // The application save must mark PreQualification.HasBeenSubmitted true in the posted
        // body.
        ctx.Http.ShouldHaveCalled($"{Api}/application/v2/{Id}").WithVerb(HttpMethod.Post)
            .With(call => JObject.Parse(call.RequestBody)["PrimaryApplicant"]!["PreQualification"]!["HasBeenSubmitted"]!.Value<bool>());
        // The initial prequal submit is expected in every row, whatever the customer check says.
        ctx.Http.ShouldHaveCalled($"{Api}/application/{Id}/preQualInitialSubmit").WithVerb(HttpMethod.Post);
        // Only the new-customer row registers; the prompt rows must not, and they show a bold
        // greeting with the prequal first name.
        if (destination.Contains("general"))
            ctx.Http.ShouldHaveCalled($"{Api}/application/{Id}/customer/register");
        else
        {
            ctx.Http.ShouldNotHaveCalled($"{Api}/application/{Id}/customer/register");
            app.WaitForAssertion(() => Assert.Contains("<b>Hey Lena!</b>", app.Markup));
        }
    }

    [Fact]
    public async Task A_wrong_code_is_not_valid_and_the_right_one_returns_to_the_section()
    {
        using var ctx = new TestApp();
        // Only a body whose Pin is the right code gets a true result; the unconditioned setup
        // below answers every other pin with false.
        ctx.Http.ForCallsTo(Api + "/Communication/VerifyPin").With(call => JObject.Parse(call.RequestBody)["Pin"]!.ToString() == "246810")
            .RespondWithJson(new { result = true, errorCode = 0 });
        ctx.Http.ForCallsTo(Api + "/Communication/VerifyPin").RespondWithJson(new { result = false, errorCode = 0 });
        // Start sets the verification address, so a wrong code can be checked by the address
        // staying unchanged.
        await ctx.Start($"/loan-application/{Id}/phone-verify/2145550100/12");

        // The page is rendered alone, with its three parameters set directly rather than read from
        // the route.
        var page = ctx.Render<Pages.ApplicationPhoneVerification>(p => p
            .Add(c => c.ApplicationId, Guid.Parse(Id)).Add(c => c.PhoneNumber, "2145550100").Add(c => c.StartSection, 12));

        page.Find("#verify-code").Input("111111");
        page.FindAll("button").Single(button => button.TextContent == "Confirm").Click();
        // The message repeats both the rejected code and the phone number.
        page.WaitForAssertion(() => Assert.Equal("Code 111111 is not valid. You can attempt to verify your phone number 2145550100",
            page.Find(".validation-message").TextContent));
        // A wrong code keeps the page at its verification address.
        Assert.EndsWith("/phone-verify/2145550100/12", Nav(ctx).Uri);

        page.Find("#verify-code").Input("246810");
        page.FindAll("button").Single(button => button.TextContent == "Confirm").Click();
        // The right code goes back to the start section's page with the #prequalification
        // fragment.
        page.WaitForAssertion(() => Assert.Equal($"http://localhost/loan-application/{Id}/12#prequalification", Nav(ctx).Uri));
    }

    private static NavigationManager Nav(TestApp ctx) => ctx.Services.GetRequiredService<NavigationManager>();

    /// <summary>An application whose prequal names and email are already typed; only those are asked.</summary>
    private static void AnswerThePrequalApplication(HttpTest http)
    {
        http.ForCallsTo($"{Api}/application/{Id}/Version").RespondWithJson(2);
        http.ForCallsTo($"{Api}/application/GetApplicationStatus/{Id}").RespondWithJson("InProgress");
        http.ForCallsTo($"{Api}/application/v2/{Id}").WithVerb(HttpMethod.Get).RespondWithJson(new
        {
            PrimaryApplicant = new { PreQualification = new { FirstName = "Lena", LastName = "Ortiz", EmailAddress = "lena@example.com" } },
            CoBorrowers = Array.Empty<object>()
        });
        // Each name here becomes a "PreQual"-prefixed Hidden field; for example, Ssn becomes
        // PreQualSsn, so the form asks only for the three required fields.
        var hidden = "MiddleName Suffix BirthDate Phone PhoneType VerificationPhoneType Ssn SsnLast4 IdType StateInId StateOfResidence "
            + "IdNumber ConfirmIdNumber PartnerCustomerId RequestedLoanAmount PurposeOfLoan MonthlyIncome NetPay ReferralCodePromoCode";
        http.ForCallsTo($"{Api}/application/{Id}/configuration").RespondWithJson(new
        {
            UseUsaPhoneFormat = true,
            MaximumNumberOfBorrowers = 1,
            ApplicationSectionConfigurationModels = new[]
            {
                new
                {
                    // General is also configured, all Optional, so the new-customer row can land
                    // on it.
                    Section = "PreQualification",
                    IsVisible = true,
                    FieldConfigurations = new[] { "FirstName", "LastName", "EmailAddress" }.Select(f => new { Field = "PreQual" + f, FieldVisibility = "Required" })
                        .Concat(hidden.Split(' ').Select(f => new { Field = "PreQual" + f, FieldVisibility = "Hidden" }))
                },
                new
                {
                    Section = "General",
                    IsVisible = true,
                    FieldConfigurations = ("FirstName LastName Email MiddleName Suffix Phone PhoneType VerificationPhoneType Birthdate SsnId ConfirmSsnId "
                        + "HeardAbout Military UserName Password ConfirmPassword").Split(' ').Select(f => new { Field = f, FieldVisibility = "Optional" })
                }
            }
        });
        http.ForCallsTo($"{Api}/application/{Id}/consents/configuration").RespondWithJson(Array.Empty<object>());
        // The initial submit replies approved with no error, so routing depends only on the
        // customer-exists reply.
        http.ForCallsTo($"{Api}/application/{Id}/preQualInitialSubmit").RespondWithJson(new { isError = false, isApproved = true });
        http.ForCallsTo($"{Api}/application/{Id}/customer/register").RespondWith("token");
        http.ForCallsTo($"{Api}/company/configuration/support/{Id}/all").RespondWithJson(new { Phone = "5550102030" });
        // Every feature flag reads true here.
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(true);
        http.ForCallsTo(Api + "/options/classes/*").RespondWithJson(new[] { new { OptionItemId = 1, Item = "Mobile" } });
        http.ForCallsTo(Api + "/system/states").RespondWithJson(new { Items = new[] { new { stateId = 44, abbrev = "TX", state = "Texas" } } });
    }
}
