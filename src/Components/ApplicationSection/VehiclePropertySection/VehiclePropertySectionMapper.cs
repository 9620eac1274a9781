/*
 * Builds the vehicle-property form configuration and converts between the section's form data and
 * the loan application model. LoadConfiguration fetches the state list, creates each field through
 * the loading helper and trims the insurance options. MapToApplication writes one current vehicle
 * plus a list of vehicles onto either the primary applicant or the first co-borrower. MapToSection
 * reads the application's single primary vehicle back into form data. The only state kept between
 * calls is the injected system provider.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;

public class VehiclePropertySectionMapper(SystemProvider systemProvider)
{
    /// <summary>
    /// A null provider fails here at construction, so LoadConfiguration never has to check it.
    /// </summary>
    private readonly SystemProvider _systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));

    public async Task<VehiclePropertySectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper,
        CancellationToken cancellation)
    {
        // Awaited before the configuration is built because the tag-state option field needs the
        // fetched states as its items; the token lets the caller cancel this lookup.
        var statesResult = await _systemProvider.GetStates(cancellation);

        // Yes/No choices for the secure-loan question, with labels from resource strings; the
        // values true and false match the bool? type of SecureLoanWithVehicle in the section data.
        var secureLoanChoices = new[]
        {
            new Item<bool>
            {
                Name = helper.ResourceString("Yes"),
                Value = true
            },
            new Item<bool>
            {
                Name = helper.ResourceString("No"),
                Value = false
            }
        };

        var configuration = new VehiclePropertySectionConfiguration
        {
            Title = helper.Title,
            Vin = helper.CreateField(ApplicationFieldType.VehiclePropertyVin),
            Year = helper.CreateField(ApplicationFieldType.VehiclePropertyYear),
            Make = helper.CreateField(ApplicationFieldType.VehiclePropertyMake),
            Model = helper.CreateField(ApplicationFieldType.VehiclePropertyModel),
            Mileage = helper.CreateField(ApplicationFieldType.VehiclePropertyMileage),
            Exempt = helper.CreateField(ApplicationFieldType.VehiclePropertyExempt),
            AmountOwed = helper.CreateField(ApplicationFieldType.VehiclePropertyAmountOwed),
            InsuranceCoverage = helper.CreateOptionEnumField<InsuranceCoverageType>(ApplicationFieldType.VehiclePropertyInsuranceCoverage),
            SecureLoanWithVehicle = helper.CreateOptionField(ApplicationFieldType.VehiclePropertySecureProperty, secureLoanChoices),
            VehicleType = helper.CreateOptionEnumField<VehicleType>(ApplicationFieldType.VehiclePropertyType),
            Color = helper.CreateField(ApplicationFieldType.VehiclePropertyColor),
            TitleNumber = helper.CreateField(ApplicationFieldType.VehiclePropertyTitleNumber),
            TagNumber = helper.CreateField(ApplicationFieldType.VehiclePropertyTagNumber),
            TagStateId = helper.CreateOptionField(ApplicationFieldType.VehiclePropertyTagState, statesResult.Items),
            TagCounty = helper.CreateField(ApplicationFieldType.VehiclePropertyTagCounty),
            ConsentsTitle = helper.ConsentsHeading,
            ConsentDocuments = helper.CreateConsents(),
            ImageUpload = helper.CreateField(ApplicationFieldType.VehiclePropertyImageUpload)
        };

        // Must follow the initializer, because the secure-loan field only exists once the helper
        // has created it.
        configuration.SecureLoanIsRequired = configuration.SecureLoanWithVehicle.IsRequired;
        configuration.SecureLoanIsVisible = configuration.SecureLoanWithVehicle.IsVisible;
        // Removes the None coverage option from the choices, so only the remaining coverage types
        // are offered.
        configuration.InsuranceCoverage.Items =
            configuration.InsuranceCoverage.Items.Where(x => x.Value.GetValueOrDefault() != InsuranceCoverageType.None).ToArray();

        return configuration;
    }

    /// <summary>
    /// Copies the section data field by field into models. Title, TempId, Active,
    /// IsUserdInAnotherLoan, VehicleImageCount, EstimatedValue and EstimatedValueSource are not
    /// carried into either the single vehicle or the list.
    /// </summary>
    public void MapToApplication(Model.Application.ApplicationModel application, VehiclePropertySectionData data,
        IList<VehiclePropertySectionData> vehiclePropertySectionData, int numberOfBorrowers = 1)
    {
        // SelectedConsentDocumentIds is assigned, not copied, so the model and the section data
        // share one array instance.
        var vehicleProperty = new VehiclePropertyModel
        {
            LocalId = data.LocalId,
            Vin = data.Vin,
            Year = data.Year,
            Make = data.Make,
            Model = data.Model,
            Mileage = data.Mileage,
            Exempt = data.Exempt,
            AmountOwed = data.AmountOwed,
            InsuranceCoverageType = data.InsuranceCoverageType,
            SecureLoanWithVehicle = data.SecureLoanWithVehicle,
            VehicleType = data.VehicleType,
            Color = data.Color,
            TitleNumber = data.TitleNumber,
            TagNumber = data.TagNumber,
            TagStateId = data.TagStateId,
            TagCounty = data.TagCounty,
            CustomerVehicleId = data.CustomerVehicleId,
            NoLongerOwnThisVehicle = data.NoLongerOwnThisVehicle,
            SelectedConsentDocumentIds = data.SelectedConsentDocumentIds
        };

        // A null list becomes empty, so the Select below yields an empty VehicleProperties list
        // instead of throwing.
        vehiclePropertySectionData = vehiclePropertySectionData ?? [];

        var vehiclePropertyList = new List<VehiclePropertyModel>();
        // Each entry becomes a new model with the same fields as the single vehicle above, in
        // input order; for example, three section entries give three models in the same order.
        vehiclePropertyList = vehiclePropertySectionData.Select(x => new VehiclePropertyModel
        {
            AmountOwed = x.AmountOwed,
            Exempt = x.Exempt,
            InsuranceCoverageType = x.InsuranceCoverageType,
            LocalId = x.LocalId,
            Make = x.Make,
            Mileage = x.Mileage,
            Model = x.Model,
            SecureLoanWithVehicle = x.SecureLoanWithVehicle,
            Vin = x.Vin,
            Year = x.Year,
            VehicleType = x.VehicleType,
            Color = x.Color,
            TitleNumber = x.TitleNumber,
            TagNumber = x.TagNumber,
            TagStateId = x.TagStateId,
            TagCounty = x.TagCounty,
            CustomerVehicleId = x.CustomerVehicleId,
            NoLongerOwnThisVehicle = x.NoLongerOwnThisVehicle,
            SelectedConsentDocumentIds = x.SelectedConsentDocumentIds
        }).ToList();

        // With more than one borrower, both the single vehicle and the list go to the first
        // co-borrower and the primary applicant's values are left untouched. This branch requires
        // Coborrowers to hold at least one entry. For example, numberOfBorrowers = 2 writes to
        // Coborrowers[0], while the default of 1 writes to the primary applicant.
        if (numberOfBorrowers > 1)
        {
            application.Coborrowers[0].VehicleProperty = vehicleProperty;
            application.Coborrowers[0].VehicleProperties = vehiclePropertyList;
            return;
        }
        if (application.VehicleProperty == null)
        {
            application.VehicleProperty = new VehiclePropertyModel();
        }
        // Replaces the primary applicant's vehicle and list outright, discarding any earlier
        // values there.
        application.VehicleProperty = vehicleProperty;
        application.VehicleProperties = vehiclePropertyList;
    }

    /// <summary>
    /// Reads only the application's primary VehicleProperty; the VehicleProperties list and
    /// co-borrower vehicles are not read. SelectedConsentDocumentIds starts empty rather than being
    /// taken from the model.
    /// </summary>
    public VehiclePropertySectionData MapToSection(Model.Application.ApplicationModel application)
    {
        // When VehicleProperty is null, most fields come back null, but Exempt and
        // SecureLoanWithVehicle come back false, so those two read as answered false rather than
        // unanswered.
        var data = new VehiclePropertySectionData
        {
            Vin = application.VehicleProperty == null ? null : application.VehicleProperty.Vin,
            Year = application.VehicleProperty == null ? null : application.VehicleProperty.Year,
            Make = application.VehicleProperty == null ? null : application.VehicleProperty.Make,
            Model = application.VehicleProperty == null ? null : application.VehicleProperty.Model,
            Mileage = application.VehicleProperty == null
                ? default(uint?)
                : application.VehicleProperty.Mileage,
            Exempt = application.VehicleProperty == null
                ? false
                : application.VehicleProperty.Exempt,
            AmountOwed = application.VehicleProperty == null
                ? default(decimal?)
                : application.VehicleProperty.AmountOwed,
            InsuranceCoverageType = application.VehicleProperty == null
                ? default(InsuranceCoverageType?)
                : application.VehicleProperty.InsuranceCoverageType,
            SelectedConsentDocumentIds = [],
            SecureLoanWithVehicle = application.VehicleProperty == null
                ? false
                : application.VehicleProperty.SecureLoanWithVehicle,
            VehicleType = application.VehicleProperty == null
                ? default(VehicleType?)
                : application.VehicleProperty.VehicleType,
            Color = application.VehicleProperty?.Color,
            TitleNumber = application.VehicleProperty?.TitleNumber,
            TagNumber = application.VehicleProperty?.TagNumber,
            TagStateId = application.VehicleProperty?.TagStateId,
            TagCounty = application.VehicleProperty?.TagCounty,
            LocalId = application.VehicleProperty?.LocalId,
            Title = application.VehicleProperty?.TitleNumber,
            NoLongerOwnThisVehicle = application.VehicleProperty?.NoLongerOwnThisVehicle,
            CustomerVehicleId = application.VehicleProperty?.CustomerVehicleId,
            TempId = new Guid()
        };
        return data;
    }
}
