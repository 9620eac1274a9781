/*
 * Builds the address section configuration from system lookups and a loading helper, and copies
 * section data to and from the address lists on the application. LoadConfiguration fetches address
 * types and states from SystemProvider, then asks the helper for one descriptor per field.
 * MapToApplication writes one primary address, to the first coborrower when there are several
 * borrowers and to the applicant otherwise. MapToSection reads only the applicant's addresses
 * back.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;

public class AddressSectionMapper
{
    /// <summary>
    /// Source of the address-type options and states used by LoadConfiguration. It is required, and
    /// the constructor throws on null.
    /// </summary>
    private readonly SystemProvider _systemProvider;

    public AddressSectionMapper(SystemProvider systemProvider)
    {
        _systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
    }

    public async Task<AddressSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
    {
        // Both lookups start before either is awaited, so the two provider calls can run
        // concurrently.
        var addressTypesTask = _systemProvider.GetOptionItems(OptionClass.CustomerAddressTypes, cancellation);

        var statesTask = _systemProvider.GetStates(cancellation);

        // Range(0, 29) yields 0 through 28, followed by a "30+" item whose value is 30.
        var lengthYears = Enumerable.Range(0, 29).Select(x => new Item<uint>()
                { Name = x.ToString(), Value = (uint) x })
            .Union(new[] { new Item<uint>() { Name = "30+", Value = 30 } }).ToArray();

        var addressTypes = await addressTypesTask;
        var states = await statesTask;

        // Ownership gets a null option list. The landlord fields pass explicit names along with
        // their field types. UseUsaPhoneFormat is copied straight from the helper's configuration.
        return new AddressSectionConfiguration
        {
            Title = helper.Title,
            AddressTypeId = helper.CreateOptionField(ApplicationFieldType.AddressType, addressTypes),

            Address = helper.CreateField(ApplicationFieldType.Address),
            Address2 = helper.CreateField(ApplicationFieldType.AddressLine2),
            City = helper.CreateField(ApplicationFieldType.City),
            State = helper.CreateOptionField(ApplicationFieldType.State, states.Items),
            Zip = helper.CreateField(ApplicationFieldType.Zip),

            Ownership = helper.CreateOptionEnumField<OwnershipType>(ApplicationFieldType.Ownership, null),

            MonthlyPayment = helper.CreateField(ApplicationFieldType.MonthlyPayment),
            LengthMonths = helper.CreateField(ApplicationFieldType.LengthLivedHereMonths),
            LengthYears = helper.CreateOptionField(ApplicationFieldType.LengthLivedHereYears, lengthYears),

            MortgageLandlordPhone = helper.CreateField(ApplicationFieldType.MortgageCoLandlordPhone,
                "MortgageLandlordPhone"),
            MortgageLandlordName =
                helper.CreateField(ApplicationFieldType.MortgageCoLandlord, "MortgageLandlordName"),
            ConsentsTitle = helper.ConsentsHeading,

            ConsentDocuments = helper.CreateConsents(),
            UseUsaPhoneFormat = helper.Configuration.UseUsaPhoneFormat
        };
    }

    /// <summary>
    /// numberOfBorrowers defaults to 1, which targets the applicant.
    /// </summary>
    public void MapToApplication(ApplicationModel application, AddressSectionData data, int numberOfBorrowers = 1)
    {
        /*
         * Number of borrowers > 1 is different from just checking coborrowers.
         * Later when we allow adding and removing coborrowers - coborrowers might exist even while having a single borrower.
         * Therefore, we need to differentiate, adding this address to coborrowers only where we are sure we are dealing
         * with multiple borrowers.
         */
        var address = new AddressModel
        {
            LocalId = data.LocalId,
            IsPrimary = true,
            TypeId = data.AddressTypeId,
            StreetAddress = data.Address,
            StreetAddress2 = data.Address2,
            City = data.City,
            Zip = data.Zip,
            LandlordName = data.MortgageLandlordName,
            LandlordPhone = data.MortgageLandlordPhone,
            MonthlyPayment = data.MonthlyPayment,
            MonthsAt = data.LengthMonths,
            YearsAt = data.LengthYears,
            StateAbbreviation = data.State,
            Ownership = data.Ownership
        };

        // With more than one borrower, this single address replaces the whole address list of the
        // first coborrower, and the applicant is left untouched.
        if (numberOfBorrowers > 1)
        {
            application.Coborrowers[0].Addresses = new List<AddressModel> { address };
        }
        else
        {
            // Creates the applicant and its address list on first use, so the filter and Add below
            // always have a list to work on.
            if (application.Applicant == null)
            {
                application.Applicant = new ApplicantModel();
            }

            if (application.Applicant.Addresses == null)
            {
                application.Applicant.Addresses = new List<AddressModel>();
            }

            // Replaces any earlier primary address so mapping twice leaves one primary address.
            application.Applicant.Addresses = application.Applicant.Addresses.Where(a => !a.IsPrimary).ToList();
            application.Applicant.Addresses.Add(address);
        }
    }

    public AddressSectionData MapToSection(ApplicationModel application)
    {
        // Prefers the primary address and falls back to the first address of any kind. A null
        // application, applicant or address list, or an empty list, yields a blank section.
        var address = application?.Applicant?.Addresses?.FirstOrDefault(address => address.IsPrimary) ?? application?.Applicant?.Addresses?.FirstOrDefault();
        if (address == null)
        {
            return new AddressSectionData();
        }

        // Ownership falls back to the enum default when it is unset. Consent selections start
        // empty because MapToApplication does not copy them onto the address.
        return new AddressSectionData
        {
            LocalId = address.LocalId,
            AddressTypeId = address.TypeId,
            Address = address.StreetAddress,
            Address2 = address.StreetAddress2,
            City = address.City,
            Zip = address.Zip,
            LengthMonths = address.MonthsAt,
            LengthYears = address.YearsAt,
            MonthlyPayment = address.MonthlyPayment,
            MortgageLandlordName = address.LandlordName,
            MortgageLandlordPhone = address.LandlordPhone,
            Ownership = address.Ownership ?? default,
            State = address.StateAbbreviation,
            SelectedConsentDocumentIds = Array.Empty<uint>()
        };
    }
}
