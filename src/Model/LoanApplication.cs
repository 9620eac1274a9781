using System;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.SupplementalSection;
using System.Collections.Generic;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Microsoft.Extensions.Localization;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

/// <summary>
/// Client-side state of one loan application, across its sections and borrowers.
/// </summary>
public class LoanApplication
{
    #region Properties

    public Guid ApplicationId { get; set; }

    public string ForceLanguage { get; set; }


    #region Loan Application Sections

    public LoanApplicationSection<GeneralSectionData, GeneralSectionConfiguration> GeneralSection { get; set; }

    public LoanApplicationSection<AddressSectionData, AddressSectionConfiguration> AddressSection { get; set; }

    public LoanApplicationSection<IncomeSectionData, IncomeSectionConfiguration> IncomeSection { get; set; }

    public LoanApplicationSection<BankSectionData, BankSectionConfiguration> BankSection { get; set; }

    public LoanApplicationSection<IdentificationSectionData, IdentificationSectionConfiguration> IdentificationSection { get; set; }

    public LoanApplicationSection<SupplementalSectionData, SupplementalSectionConfiguration> SupplementalSection { get; set; }

    public LoanApplicationSection<LoanRequestSectionData, LoanRequestSectionConfiguration> LoanRequestSection { get; set; }

    public LoanApplicationSection<StoreSelectionSectionData, StoreSelectionSectionConfiguration> StoreSelectionSection { get; set; }

    public LoanApplicationSection<PersonalPropertySectionData, PersonalPropertySectionConfiguration> PersonalPropertySection { get; set; }

    public LoanApplicationSection<VehiclePropertySectionData, VehiclePropertySectionConfiguration> VehiclePropertySection { get; set; }

    public LoanApplicationSection<PreQualSectionData, PreQualSectionConfiguration> PreQualificationSection { get; set; }

    public LoanApplicationSection<LoanApplicationLinkSectionData, LoanApplicationLinkSectionConfiguration> LoanApplicationLinkSection { get; set; }

    /// <summary>
    /// A co-borrower is another LoanApplication nested here, so the structure can recurse.
    /// </summary>
    public LoanApplication CoborrowerApplication { get; set; }

    public bool IsConsentSectionVisible { get; set; }

    public LocalizedString ConsentSectionTitle { get; set; }

    #endregion

    /// <summary>
    /// The count of borrowers in use; the limit lives in MaximumNumberOfBorrowers.
    /// </summary>
    public int NumberOfBorrowers { get; set; }

    /// <summary>
    /// The maximum number of borrowers and therefore applications that can be created and acted on.
    /// </summary>
    /// <remarks>
    /// This will be part of the application configuration.
    /// For a co-borrower the this value will be set to the value of the lead applicant if a value was set, otherwise it uses its own configuration value.
    /// </remarks>
    public int MaximumNumberOfBorrowers { get; set; }

    /// <summary>
    /// If true, will use USA formating for client input phone numbers.
    /// </summary>
    public bool UseUsaPhoneFormat { get; set; }

    /// <summary>
    /// The minimum length of a password.
    /// </summary>
    public int PasswordMinLength { get; set; }

    /// <summary>
    /// If true, will require at least one digit.
    /// </summary>
    public bool PasswordDigitRequired { get; set; }

    /// <summary>
    /// If true, will require at least one non aplha numberic character.
    /// </summary>
    public bool PasswordSpecialRequired { get; set; }

    /// <summary>
    /// The bank data provider we want to make use of
    /// </summary>
    public IntegratedBankDataProvider BankDataProvider { get; set; }

    /// <summary>
    /// A list allows more than one vehicle entry beside the single VehiclePropertySection.
    /// </summary>
    public List<VehiclePropertySectionData> VehiclePropertySectionData { get; set; }

    /// <summary>
    /// Responses from Masterfile to Questions about identification,residency and employment
    /// </summary>
    /// <remarks>
    /// Responses will include questions asked and whether or not answers are correct or not
    /// </remarks>
    public ApplicantModel Applicant { get; set; }

    public bool IsOmniaPayAch { get; set; }
    #endregion
}
