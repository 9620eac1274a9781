/*
 * Checks the section validators and the save-and-reload mapping through the program's registered
 * services, without rendering a page. Messages builds a section configuration by reflection, sets
 * one field to the visibility under test and the rest Optional, and passes it as
 * "SectionConfiguration" to the registered FluentValidationContext. It then reads the messages for
 * that one field through an EditContext. The round-trip theory maps five sections into one
 * ApplicationModel and converts it to the v2 model. It passes that through Json.NET, converts it
 * back and maps it out again, and Lost lists every entered value that changed.
 */
using ConvertApp;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

namespace Zenlaria.Lms.App.LoanApplication.UI.Tests;

/// <summary>
/// The rules the sections rest on: the validators as the program registers them, fed the section
/// configuration the way SectionEditForm feeds it, and the save/reload path through ConvertApp.
/// </summary>
public class SectionRuleTests
{
    /// <summary>
    /// A null message means the row expects no message at all, as for an empty Hidden field.
    /// </summary>
    [Theory]
    [InlineData("FirstName", null, ApplicationFieldVisibility.Required, "Please enter First Name")]
    [InlineData("FirstName", null, ApplicationFieldVisibility.Hidden, null)]
    [InlineData("FirstName", "Ann2", ApplicationFieldVisibility.Required, "First Name cannot contains numbers")]
    [InlineData("EmailAddress", "ann@", ApplicationFieldVisibility.Optional, "Email must be a valid email address")]
    [InlineData("PrimaryPhoneNumber", "55501", ApplicationFieldVisibility.Optional, "Phone number must be 10 digits")]
    [InlineData("SSN", "12345", ApplicationFieldVisibility.Optional, "Must be 9 digits")]
    [InlineData("SSN", "12345678a", ApplicationFieldVisibility.Optional, "Social Security Number fields can only contain numbers")]
    public async Task General_fields_follow_their_configuration_and_formats(string field, string value, ApplicationFieldVisibility visibility, string message)
    {
        // Comparing whole arrays means an extra or a missing message fails the row, not only a
        // wrong one.
        Assert.Equal(message is null ? [] : [message], await Messages<GeneralSectionData, GeneralSectionConfiguration>(field, value, visibility));
    }

    [Theory]
    [InlineData("Zip", null, ApplicationFieldVisibility.Required, "Please enter Zip")]
    [InlineData("Zip", null, ApplicationFieldVisibility.Hidden, null)]
    [InlineData("Zip", "1234", ApplicationFieldVisibility.Required, "'Zip' is not in the correct format.")]
    [InlineData("Zip", "A1B 2C3", ApplicationFieldVisibility.Required, null)]
    [InlineData("LengthMonths", "12", ApplicationFieldVisibility.Optional, "Enter Valid numbers")]
    public async Task Address_fields_follow_their_configuration_and_formats(string field, string value, ApplicationFieldVisibility visibility, string message)
    {
        Assert.Equal(message is null ? [] : [message], await Messages<AddressSectionData, AddressSectionConfiguration>(field, value, visibility));
    }

    /// <summary>
    /// What Continue saves (the section mappers, then AppModel1_to_AppModel2, posted as JSON) comes
    /// back on reload (AppModel2_to_AppModel1, then the mappers), for the applicant and for a
    /// co-borrower (borrower 2).
    /// </summary>
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void Values_entered_in_the_sections_come_back_after_a_save_and_reload(int borrower)
    {
        // The context is used only for its registered mappers and converters.
        using var ctx = new TestApp();
        var services = ctx.Services;
        // Every property set here is checked after reload, because Lost compares each non-null
        // entered property.
        var general = new GeneralSectionData
        {
            FirstName = "Ann", MiddleName = "May", LastName = "Lee", EmailAddress = "ann@example.com", BirthDate = new DateTime(1990, 4, 5),
            PrimaryPhoneNumber = "5550102030", PrimaryPhoneTypeId = 1, HeardAboutId = 12, IsMilitary = false
        };
        var address = new AddressSectionData
        {
            AddressTypeId = 21, Address = "1 Main St", City = "Austin", State = "TX", Zip = "73301", Ownership = OwnershipType.Rent,
            MonthlyPayment = 950m, LengthYears = 3, LengthMonths = 4
        };
        var income = new IncomeSectionData
        {
            IncomeType = IncomeType.RegularJob, EmployerName = "Acme", EmployerPhone = "5550109999", PayAmount = 2400m,
            Frequency = PayFrequency.BiWeekly, LastPayDate = new DateTime(2024, 5, 10), PayrollMethod = PayrollMethod.DirectDeposit
        };
        var bank = new BankSectionData { HasBankAccount = true, RoutingNumber = "111000025", AccountNumber = "123456789", Name = "First Bank", AccountType = AccountType.Savings };
        var identification = new IdentificationSectionData { IdentificationTypeId = 31, Number = "D1234567", IdStateAbbreviation = "TX", ExpirationDate = new DateTime(2030, 1, 1) };

        var saved = new ApplicationModel();
        services.GetRequiredService<GeneralSectionMapper>().MapToApplication(saved, general, borrower);
        services.GetRequiredService<AddressSectionMapper>().MapToApplication(saved, address, borrower);
        services.GetRequiredService<IncomeSectionMapper>().MapToApplication(saved, income, borrower);
        // The bank mapper also takes the section configuration; only HasBankAccount is set, and it
        // is Required.
        var bankConfiguration = new BankSectionConfiguration { HasBankAccount = new ApplicationOptionField<Item<bool>> { Visibility = ApplicationFieldVisibility.Required } };
        services.GetRequiredService<BankSectionMapper>().MapToApplication(saved, bankConfiguration, bank, borrower);
        services.GetRequiredService<IdentificationSectionMapper>().MapToApplication(saved, identification, borrower);

        // The flag is true only for borrower 2, so the same mapped model is converted as a
        // co-borrower's values.
        var posted = new AppModel1_to_AppModel2(saved, borrower > 1).ConvertedApplicationModelV2!;
        posted.CoBorrowers ??= []; // the back-end keeps the co-borrower list it made at creation
        // The Json.NET serialize and deserialize pass makes any property that cannot make it
        // through JSON show up as lost.
        var stored = JsonConvert.DeserializeObject<ApplicationModelV2>(JsonConvert.SerializeObject(posted))!;
        var converted = new AppModel2_to_AppModel1(stored);
        // Borrower 2 is read back from the CoBorrower side of the conversion, and borrower 1 from
        // the primary model.
        var reloaded = borrower > 1 ? converted.CoBorrower! : converted.ConvertedApplicationV1Model!;

        // One Assert.Empty over the joined lists reports every lost value in a single failure
        // message.
        Assert.Empty(Lost(general, services.GetRequiredService<GeneralSectionMapper>().MapToSection(reloaded))
            .Concat(Lost(address, services.GetRequiredService<AddressSectionMapper>().MapToSection(reloaded)))
            .Concat(Lost(income, services.GetRequiredService<IncomeSectionMapper>().MapToSection(reloaded)))
            .Concat(Lost(bank, services.GetRequiredService<BankSectionMapper>().MapToSection(reloaded)))
            .Concat(Lost(identification, services.GetRequiredService<IdentificationSectionMapper>().MapToSection(reloaded))));
    }

    /// <summary>The entered (non-null) values that did not come back, as "Type.Property: entered, reloaded".</summary>
    private static IEnumerable<string> Lost(object entered, object reloaded) => entered.GetType().GetProperties()
        .Where(p => p.GetValue(entered) is not null && !Equals(p.GetValue(entered), p.GetValue(reloaded)))
        .Select(p => $"{entered.GetType().Name}.{p.Name}: {p.GetValue(entered)}, {p.GetValue(reloaded)}");

    /// <summary>
    /// Validates one field value through the program's FluentValidationContext, with every field of
    /// the section configuration Optional except the one under test.
    /// </summary>
    private static async Task<string[]> Messages<TData, TConfiguration>(string field, string value, ApplicationFieldVisibility visibility)
        where TData : new() where TConfiguration : new()
    {
        using var ctx = new TestApp();
        var configuration = new TConfiguration();
        // Only properties whose type is an ApplicationField get a field configuration; the others
        // keep their defaults.
        foreach (var property in typeof(TConfiguration).GetProperties().Where(p => typeof(ApplicationField).IsAssignableFrom(p.PropertyType)))
        {
            // Each field is created from the property's own declared type, so option fields get
            // their own subclass.
            var fieldConfiguration = (ApplicationField)Activator.CreateInstance(property.PropertyType)!;
            fieldConfiguration.Visibility = property.Name == field ? visibility : ApplicationFieldVisibility.Optional;
            property.SetValue(configuration, fieldConfiguration);
        }
        // Both section configuration types must have these two properties; the null-forgiving
        // access throws here if one is missing.
        typeof(TConfiguration).GetProperty("UseUsaPhoneFormat")!.SetValue(configuration, true);
        typeof(TConfiguration).GetProperty("ConsentDocuments")!.SetValue(configuration, Array.Empty<ApplicationConsent>());

        var data = new TData();
        var dataProperty = typeof(TData).GetProperty(field)!;
        // For an int? property, "12" converts through the underlying int to 12, and a null value
        // sets null; text that cannot convert throws.
        dataProperty.SetValue(data, value is null ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(dataProperty.PropertyType) ?? dataProperty.PropertyType));

        var validation = ctx.Services.GetRequiredService<FluentValidationContext<TData>>();
        // The configuration reaches the validators as extra data under this key.
        validation.AddData("SectionConfiguration", configuration!);
        await validation.Validate(data);
        var editContext = new EditContext(data);
        // The validation results reach the EditContext only through the store populated here.
        validation.PopulateMessageStore(new ValidationMessageStore(editContext));
        // Only the tested field's messages are returned, so messages on other fields do not affect
        // the row.
        return editContext.GetValidationMessages(new FieldIdentifier(data, field)).ToArray();
    }
}
