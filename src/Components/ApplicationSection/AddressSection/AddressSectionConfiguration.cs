/*
 * Holds the settings for the address section that the mapper builds from a loading helper. It has
 * one field descriptor per address input, option lists for the choice inputs, the consent
 * documents and a phone-format switch. The validator gets it from the validation context to decide
 * which rules apply.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;

public class AddressSectionConfiguration
{
    public string Title { get; set; }

    public ApplicationOptionField<OptionItem> AddressTypeId { get; set; }
    public ApplicationField Address { get; set; }
    public ApplicationField Address2 { get; set; }
    public ApplicationField City { get; set; }
    public ApplicationField Zip { get; set; }
    public ApplicationOptionField<State> State { get; set; }
    public ApplicationOptionField<EnumOption<OwnershipType>> Ownership { get; set; }
    public ApplicationField MonthlyPayment { get; set; }
    public ApplicationField LengthMonths { get; set; }
    public ApplicationOptionField<Item<uint>> LengthYears { get; set; }
    public ApplicationField MortgageLandlordName { get; set; }
    public ApplicationField MortgageLandlordPhone { get; set; }
    /// <summary>
    /// Nullable three-way switch. True selects the numeric ten-character landlord phone rules,
    /// false selects the looser 24-character rules, and null selects neither.
    /// </summary>
    public bool? UseUsaPhoneFormat { get; set; }

    public string ConsentsTitle { get; set; }
    public ApplicationConsent[] ConsentDocuments { get; set; }
}
