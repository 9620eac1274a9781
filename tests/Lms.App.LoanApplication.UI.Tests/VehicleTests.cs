/*
 * Drives the loan application UI in memory with bUnit, with every API call answered by Flurl's
 * HTTP test double, and checks both what the page shows and the request bodies recorded in the
 * call log. Each test creates its own TestApp, signs in through SignIn's JS interop stubs, and
 * registers JSON replies before Start navigates and the App component renders. One test adds a
 * vehicle via a VIN lookup and photo upload, one submits a refinance with a card payment, and a
 * theory runs the vehicle validator directly.
 */
using Bunit;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// A signed-in customer's vehicles (added by a BlackBook VIN lookup, with photos) and the vehicle
/// validator's rules; a refinance of the customer's open loan on the offers page.
/// </summary>
public class VehicleTests
{
    /// <summary>
    /// Application id embedded in most stubbed URLs; it must match the id in the route passed to
    /// Start or the stubs will not be hit.
    /// </summary>
    private const string Id = "5d1c7a3e-2b4f-4c6d-8e9a-0b1c2d3e4f50";
    private const string Api = TestApp.ApiUrl + "/api";

    [Fact]
    public async Task A_vehicle_found_by_its_VIN_is_saved_with_its_photo()
    {
        using var ctx = new TestApp();
        var http = ctx.Http;
        SignIn(ctx);
        // Stubs are registered before Start and Render so that calls made while the page loads
        // already get replies.
        http.ForCallsTo($"{Api}/application/{Id}/Version").RespondWithJson(2);
        http.ForCallsTo($"{Api}/application/GetApplicationStatus/{Id}").RespondWithJson("InProgress");
        http.ForCallsTo($"{Api}/application/v2/{Id}").RespondWithJson(new { PrimaryApplicant = new { CustomerId = 7 }, CoBorrowers = Array.Empty<object>() });
        http.ForCallsTo($"{Api}/application/{Id}/configuration").RespondWithJson(new
        {
            ApplicationSectionConfigurationModels = new[]
            {
                new
                {
                    // Seven vehicle fields are Required and the rest Optional, so Add This Vehicle
                    // stays blocked until VIN, type, year, make, model, mileage and a photo are
                    // set.
                    Section = "VehiclePropertyInformation", IsVisible = true,
                    FieldConfigurations = "Vin Type Year Make Model Mileage ImageUpload".Split(' ').Select(f => new { Field = "VehicleProperty" + f, FieldVisibility = "Required" })
                        .Concat("Color Exempt TitleNumber TagNumber TagState TagCounty AmountOwed InsuranceCoverage SecureProperty".Split(' ')
                            .Select(f => new { Field = "VehicleProperty" + f, FieldVisibility = "Optional" }))
                }
            }
        });
        http.ForCallsTo($"{Api}/application/{Id}/consents/configuration").RespondWithJson(Array.Empty<object>());
        http.ForCallsTo($"{Api}/customerportal/customer/application/{Id}/verify").RespondWithJson(true);
        // Zero means no existing loan to refinance, unlike the 7001 used by the refinance test.
        http.ForCallsTo($"{Api}/customerportal/refinance/checkForLoan/{Id}").RespondWithJson(0);
        // The trailing wildcard answers every feature-flag query with false.
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        http.ForCallsTo($"{Api}/application/{Id}/situate").RespondWithJson(new { resolvedStoreLocation = 1 });
        http.ForCallsTo(Api + "/system/states").RespondWithJson(new { Items = new[] { new { stateId = 44, abbrev = "TX", state = "Texas" } } });
        http.ForCallsTo($"{Api}/application/{Id}/customer/GetCustomerVehicles").RespondWithJson(Array.Empty<object>());
        http.ForCallsTo($"{Api}/application/GetCustomerVehiclesInLoanApplications/{Id}").RespondWithJson(Array.Empty<object>());
        http.ForCallsTo(Api + "/System/GetRuleValues/*").RespondWithJson(new object[]
        {
            new { rule = 1, value = true }, new { rule = 2, value = true }, new { rule = 3, value = true }, new { rule = 4, value = "whole_clean" }
        });
        // The reply is matched only when the Vin query parameter is this exact VIN. With mileage
        // 12000 in the 0 to 30000 band, 18900 plus that band's clean figure 378 gives the 19278
        // asserted as the saved estimate.
        http.ForCallsTo(Api + "/appraisal/BlackBookSOAP/BlackBookLookup").WithQueryParam("Vin", "1HGCV1F30LA000123").RespondWithJson(new
        {
            makes = new[] { "Honda" }, models = new[] { "Accord" }, years = new[] { 2020 }, estimatedValue = 18900,
            vehicleMileages = new[] { new { beginrange = "0", endrange = "30000", extraclean = "756", clean = "378", average = "0" } }
        });
        // The returned id 5009 is the one that appears in the photo upload URL checked at the end.
        http.ForCallsTo($"{Api}/application/{Id}/customer/SaveCustomerVehicles/*").RespondWithJson(new[] { new { id = 5009, vehicleVin = "1HGCV1F30LA000123" } });
        // Opens step 1 with the fragment for the vehicle section.
        await ctx.Start($"/loan-application/{Id}/1#vehiclepropertyinformation");

        var app = ctx.Render<App>();

        // The radio is clicked before Add New Vehicle is looked up, and Single throws if that
        // button is missing or duplicated.
        app.WaitForElement("#secureLowanWithVehicleRadio1").Click();
        app.FindAll("button").Single(b => b.TextContent == "Add New Vehicle").Click();
        app.Find("#vehicleType").Change(app.FindAll("#vehicleType option").Single(o => o.TextContent == "Passenger").GetAttribute("value"));
        app.Find("#vin").Input("1HGCV1F30LA000123");
        // The lookup reply is first checked after the blur, and it arrives asynchronously, hence
        // WaitForAssertion on make.
        app.Find("#vin").Blur();
        app.WaitForAssertion(() => Assert.Equal("Honda", app.Find("#make").GetAttribute("value")));
        Assert.Equal(("2020", "Accord"), (app.Find("#year").GetAttribute("value"), app.Find("#model").GetAttribute("value")));
        app.Find("#mileage").Change("12000");
        // Changing the input to its own value attribute selects the True option.
        app.Find("#secureLoanWithVehicle_True").Change(app.Find("#secureLoanWithVehicle_True").GetAttribute("value"));
        app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[2048], "front_1.png"), InputFileContent.CreateFromBinary(new byte[2048], "rear.png"));
        // One close button appears per uploaded photo, so two means both files were accepted.
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("button.btn-close").Count));
        // Removes the second photo, rear.png, and confirms with Yes, leaving only front_1.png to
        // be posted.
        app.FindAll("button.btn-close")[1].Click();
        app.FindAll("button").Single(b => b.TextContent == "Yes").Click();
        app.FindAll("button").Single(b => b.TextContent == "Add This Vehicle to My Profile").Click();

        app.WaitForAssertion(() => Assert.Contains("VIN: 1HGCV1F30LA000123", app.Markup));
        // Single also asserts that exactly one save call was made and that it carried exactly one
        // vehicle.
        var saved = JArray.Parse(http.CallLog.Single(c => c.Request.Url.Path.Contains("SaveCustomerVehicles")).RequestBody).Single();
        Assert.Equal(("1HGCV1F30LA000123", "2020", "Honda", "Accord", 12000, true, "BB", "19278"),
            ((string)saved["Vin"], (string)saved["Year"], (string)saved["Make"], (string)saved["Model"], (int)saved["Mileage"], (bool)saved["SecureLoanWithVehicle"],
            (string)saved["EstimatedValueSource"], (string)saved["EstimatedValue"]));
        // Only one call may hit the photo URL, so the removed photo must never be sent.
        var photo = Assert.Single(http.CallLog, c => c.Request.Url.ToString() == $"{Api}/application/{Id}/documents/VehiclePhotos/5009");
        var posted = JObject.Parse(photo.RequestBody);
        // Stream is base64, and decoding it back to 2048 bytes shows the file content arrived
        // whole.
        Assert.Equal(("front_1.png", ".png", 2048), ((string)posted["Name"], (string)posted["Extension"], Convert.FromBase64String((string)posted["Stream"]).Length));
    }

    [Fact]
    public async Task A_refinance_shows_the_previous_loan_then_pays_its_required_payment_by_card_with_the_new_loan()
    {
        using var ctx = new TestApp();
        var http = ctx.Http;
        SignIn(ctx);
        // Amount due 118.40 here and in the estimate below is the figure expected as the required
        // refinance payment.
        http.ForCallsTo(Api + "/customerportal/Loans/7001").RespondWithJson(new { payoffAmount = 842.18m, nextPaymentDate = "2026-12-19", amountDue = 118.40m });
        // Returning 7001 marks this application as refinancing loan 7001.
        http.ForCallsTo($"{Api}/customerportal/refinance/checkForLoan/{Id}").RespondWithJson(7001);
        http.ForCallsTo(Api + "/CustomerPortal/Loans/Details/7001").RespondWithJson(new { loanHeaderId = 7001, payoffAmount = 842.18m });
        http.ForCallsTo(Api + "/CustomerPortal/refinance/7001/0/estimate").RespondWithJson(new { paymentAmountRequiredToRefinance = 118.40m });
        http.ForCallsTo(Api + "/CustomerPortal/Company/GetRefinanceRestrictedToCurrentLoanModelRule").RespondWithJson(new { value = "False" });
        http.ForCallsTo(Api + "/System/GetFeatureFlag/*").RespondWithJson(false);
        http.ForCallsTo(Api + "/customerportal/customer/profile").RespondWithJson(new { customerId = 1002, firstName = "James", lastName = "Carter" });
        http.ForCallsTo($"{Api}/application/{Id}/presentOffer").RespondWithJson(true);
        http.ForCallsTo($"{Api}/application/{Id}/decision/full").RespondWithJson(new
        {
            isApproved = true, offers = new[] { new { loanModelId = 11, displayName = "Installment Loan", loanClassType = 2, amount = 1000, isEnrollAutoPayments = false } }
        });
        http.ForCallsTo($"{Api}/Application/{Id}/loan_models/Amounts").RespondWithJson(new[] { new { loanModelId = 11, amounts = new[] { 500, 1000 } } });
        http.ForCallsTo(Api + "/CustomerPortal/loans/loanmodel/11/funding/methods").RespondWithJson(new
        {
            cardSupported = true, fundingMethods = new[] { new { fundingId = 2, fundingType = "Cash", fundingName = "Cash at the store" } }
        });
        http.ForCallsTo(Api + "/CustomerPortal/Loans/LoanModel/*/Funding/Methods/*/Fees/*").RespondWithJson(Array.Empty<object>());
        http.ForCallsTo(Api + "/application/loan/estimate").RespondWithJson(new
        {
            loanModelId = 11, amount = 1000, feesAmount = 50m, paymentAmount = 125m, apr = 99.5m, numberOfPayments = 13, firstDueDate = "2030-01-10",
            payFrequencyWording = "Bi-Weekly", feeSchedule = new[] { new { feeId = 111, calculatedAmount = 50m } }
        });
        http.ForCallsTo(Api + "/loanmodel/ancillaryproducts/offer").RespondWithJson(new { products = Array.Empty<object>() });
        http.ForCallsTo($"{Api}/application/{Id}/situate").RespondWithJson(new { resolvedStoreLocation = 1 });
        http.ForCallsTo(Api + "/System/GetRuleValues/*").RespondWithJson(Array.Empty<object>());
        http.ForCallsTo($"{Api}/company/configuration/support/{Id}/all").RespondWithJson(new { item1 = "5550102030", item2 = "help@lender.test" });
        // Payment id 5 belongs to the card entry and is the CardId expected in the submitted
        // refinance data.
        http.ForCallsTo(Api + "/CustomerPortal/Loans/Payments/Methods/LoanModels/*").RespondWithJson(new
        {
            isCardPaymentSupported = true, availablePaymentMethodList = new object[]
            {
                new { paymentId = 1, paymentType = "BankAccount", paymentName = "First Bank", paymentAccountNumber = "000123456789" },
                new { paymentId = 5, paymentType = "CreditDebitCard", paymentName = "Visa", paymentAccountNumber = "XXXXXXXXXXXX4242", paymentExpirationDate = "2029-03-01", cardType = "Visa" }
            }
        });
        http.ForCallsTo(Api + "/customerportal/company/configuration").RespondWithJson(new { configurations = Array.Empty<object>() });
        http.ForCallsTo(Api + "/CustomerPortal/Customer/Loan/IsEligible").RespondWithJson(true);
        http.ForCallsTo($"{Api}/application/{Id}/submit").RespondWithJson(new { eSignUrl = Api + "/esign", loanHeaderId = 9001 });
        http.ForCallsTo(Api + "/authenticate/handoff/create").RespondWithJson(new { handoffUrl = "http://portal.test/h/h1", token = "h1" });
        await ctx.Start($"/loan-application/{Id}/offers");

        // The refinance card is rendered on its own with the loan id as a uint, apart from the
        // full App.
        var card = ctx.Render<Components.ApplicationSection.RefinanceSection.RefinanceSectionComponent>(p => p.Add(c => c.RefinanceLoanId, 7001u));
        // FindAll returns matches in document order, so the three inputs must appear as id,
        // balance and minimum due.
        card.WaitForAssertion(() => Assert.Equal(["7001", "$842.18", "$118.40"], card.FindAll("#loan-id, #balance, #min-amount-due").Select(i => i.GetAttribute("value"))));

        var app = ctx.Render<App>();
        app.WaitForAssertion(() => Assert.Contains("Required payment amount $118.40", app.Markup));
        app.Find("div.payment-method-btn").Click();
        // Submit is enabled only after a payment method is chosen; the wait lasts until exactly
        // one enabled Submit button exists.
        app.WaitForAssertion(() => Assert.Single(app.FindAll("button"), b => b.TextContent == "Submit" && !b.HasAttribute("disabled")));
        app.FindAll("button").Single(b => b.TextContent == "Submit").Click();

        app.WaitForAssertion(() => http.ShouldHaveCalled($"{Api}/application/{Id}/submit"));
        // RefinanceData must hold exactly one entry.
        var refinance = JObject.Parse(http.CallLog.Single(c => c.Request.Url.Path.EndsWith("/submit")).RequestBody)["RefinanceData"]!.Single();
        // Expected values tie the header to loan 7001, the offer's loan model 11, the required
        // payment 118.40 and the card's payment id 5.
        Assert.Equal((7001, 11, 118.40m, 5), ((int)refinance["HeaderId"], (int)refinance["LoanModelId"], (decimal)refinance["Payment"]!["Amount"], (int)refinance["Payment"]!["CardId"]));
    }

    /// <summary>
    /// Each case pairs a field and raw value with that field's visibility and the single expected
    /// message, or null for none. Non-empty values are format-checked even when Optional.
    /// </summary>
    [Theory]
    [InlineData("Vin", null, ApplicationFieldVisibility.Required, "Vehicle VIN is required")]
    [InlineData("Vin", "1HGCV1F3", ApplicationFieldVisibility.Optional, "'Vin' must be 17 characters in length. You entered 8 characters.")]
    [InlineData("Year", "24", ApplicationFieldVisibility.Optional, "Vehicle year must be 4 digits")]
    [InlineData("Year", "20a4", ApplicationFieldVisibility.Optional, "'Year' is not in the correct format.")]
    [InlineData("Mileage", null, ApplicationFieldVisibility.Required, "Mileage number is required")]
    [InlineData("Mileage", "exempt", ApplicationFieldVisibility.Required, null)]
    public async Task Vehicle_fields_follow_their_configuration_and_formats(string field, string value, ApplicationFieldVisibility visibility, string message)
    {
        using var ctx = new TestApp();
        // ConsentDocuments is set to an empty list; the field configurations are filled in below.
        var configuration = new VehiclePropertySectionConfiguration { ConsentDocuments = [] };
        // Every property whose type derives from ApplicationField gets a fresh instance, Optional
        // except for the field under test.
        foreach (var property in typeof(VehiclePropertySectionConfiguration).GetProperties().Where(p => typeof(ApplicationField).IsAssignableFrom(p.PropertyType)))
        {
            // Activator needs a public parameterless constructor on each field type.
            var fieldConfiguration = (ApplicationField)Activator.CreateInstance(property.PropertyType)!;
            fieldConfiguration.Visibility = property.Name == field ? visibility : ApplicationFieldVisibility.Optional;
            property.SetValue(configuration, fieldConfiguration);
        }
        // Exempt is true only for the exempt case and null otherwise. That case expects no message
        // although Mileage is Required and empty.
        var data = new VehiclePropertySectionData { Exempt = value == "exempt" ? true : null };
        // Mileage is never assigned, so both Mileage cases validate an empty mileage and differ
        // only by Exempt.
        if (field != "Mileage") typeof(VehiclePropertySectionData).GetProperty(field)!.SetValue(data, value);

        // The validation context is taken from the test container, so it uses the validators
        // registered there.
        var validation = ctx.Services.GetRequiredService<FluentValidationContext<VehiclePropertySectionData>>();
        // The configuration is supplied under this key before Validate; without it the visibility
        // settings above would not be in the validation context.
        validation.AddData("SectionConfiguration", configuration);
        await validation.Validate(data);
        var editContext = new EditContext(data);
        // Messages are copied into the store only after Validate has completed, so the store
        // reflects this data.
        validation.PopulateMessageStore(new ValidationMessageStore(editContext));

        // Compares the full message list for the one field, so an extra message also fails the
        // case.
        Assert.Equal(message is null ? [] : [message], editContext.GetValidationMessages(new FieldIdentifier(data, field)).ToArray());
    }

    /// <summary>
    /// Must run before rendering, since these localStorage reads answer the sign-in check with a
    /// token, the Applicant user kind and the en-US culture.
    /// </summary>
    private static void SignIn(TestApp ctx)
    {
        ctx.JSInterop.Setup<string>("localStorage.getItem", "jwt").SetResult("jwt-1");
        ctx.JSInterop.Setup<string>("localStorage.getItem", "userkind").SetResult("Applicant");
        ctx.JSInterop.Setup<string>("localStorage.getItem", "culture").SetResult("en-US");
    }
}
