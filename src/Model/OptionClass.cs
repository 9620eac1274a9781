/*
 * Keys for the lists of selectable options, each with a display label through
 * DescriptionAttribute. Values are explicit and skip 4, 9, 11, 12, 28, 30, 59 and 60, so only the
 * declared numbers name members. A cast from a skipped integer gives a value that Enum.IsDefined
 * rejects. None = 0 is the default for an unset field.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum OptionClass
{
    [Description( "None" )]
    None = 0,

    [Description( "Customer Address Types" )]
    CustomerAddressTypes = 1,

    [Description( "Phone Types" )]
    PhoneTypes = 2,

    [Description( "Customer ID Types" )]
    CustomerIdTypes = 3,

    /// <summary>
    /// EmployerPhoneTypes = 5 follows CustomerIdTypes = 3, leaving 4 unassigned.
    /// </summary>
    [Description( "Employer Phone Types" )]
    EmployerPhoneTypes = 5,

    [Description( "Reference Types" )]
    ReferenceTypes = 6,

    [Description( "Heard About Reasons" )]
    HeardAboutReasons = 7,

    [Description( "Appointment Subjects" )]
    AppointmentSubjects = 8,

    /// <summary>
    /// ReturnedCheckReasons = 10 follows 8, skipping 9, and the next member jumps to 13, skipping
    /// 11 and 12.
    /// </summary>
    [Description( "Returned Check Reasons" )]
    ReturnedCheckReasons = 10,

    [Description( "Customer Eye Color" )]
    CustomerEyeColors = 13,

    [Description( "Customer Race" )]
    CustomerRaces = 14,

    [Description( "Vehicle Body Style" )]
    VehicleBodyStyles = 15,

    [Description( "CashPass Products" )]
    CashPassProducts = 16,

    [Description( "DataX Reports" )]
    DataxReports = 17,

    [Description( "Microbilt Reports" )]
    MicrobiltReports = 18,

    [Description( "Business Types" )]
    BusinessTypes = 19,

    [Description( "Lien Status" )]
    LienStatus = 20,

    [Description( "Manual Check Fee Override" )]
    ManualCheckFeeOverrides = 21,

    [Description( "Refusal Reasons" )]
    RefusalReasons = 22,

    /// <summary>
    /// The label speaks of default opt-outs, but name-based lookups must still use
    /// NewCustomerOptIns.
    /// </summary>
    [Description( "New Customer Default Opt-Outs" )]
    NewCustomerOptIns = 23,

    [Description( "Repo Fees Capped by Distance" )]
    RepoFeesCappedByDistance = 24,

    [Description( "Call Result" )]
    CallResults = 25,

    [Description( "Servicing Dispo" )]
    ServicingDispositions = 26,

    [Description( "Rejected Check Reasons" )]
    RejectedCheckReasons = 27,

    /// <summary>
    /// EditFeeReasons = 29 and ContractNames = 31 sit on either side of the unassigned values 28
    /// and 30.
    /// </summary>
    [Description( "Fee Edit Reasons" )]
    EditFeeReasons = 29,

    [Description( "Contract Name" )]
    ContractNames = 31,

    [Description( "Brand Name" )]
    BrandNameOptions = 32,

    [Description( "iStream Return Reasons" )]
    IStreamReturnReasons = 33,

    [Description( "Expenses" )]
    Expenses = 34,

    [Description( "Denial Reasons" )]
    DenialReasons = 35,

    [Description( "DDA Card Skins" )]
    DDACardSkins = 36,

    [Description( "Follow-Up Subjects - Live Checks" )]
    LiveCheckFollowUpSubjects = 37,

    /// <summary>
    /// PurposeOfLoan, ModesOfTransportation and TimeInTheUs share labels with ApplicationFieldType
    /// members, but their numbers differ: 38 against 50, 41 against 48, and 55 against 52. A cast
    /// between the two enums therefore does not carry the meaning across.
    /// </summary>
    [Description( "Purpose of Loan" )]
    PurposeOfLoan = 38,

    [Description( "UContact Campaign Id" )]
    UContactCampaignId = 39,

    [Description( "Additional Information" )]
    AdditionalInformation = 40,

    [Description( "Mode of Transportation" )]
    ModesOfTransportation = 41,

    [Description( "Channels / Mediums" )]
    ChannelsMediums = 42,

    [Description( "Loan Tags" )]
    LoanTags = 43,

    [Description( "Withdrawal Reason" )]
    WithdrawalReason = 44,

    [Description( "Payment Deferral Reasons" )]
    PaymentDeferralReasons = 45,

    [Description( "Job Title" )]
    JobTitles = 46,

    [Description( "Loan Terms Modification Reasons" )]
    LoanTermsModificationReasons = 47,

    [Description( "Industry Sector" )]
    IndustrySectors = 48,

    [Description( "Employer" )]
    Employers = 49,

    [Description( "Insurance Cancellation Reasons" )]
    CancelInsuranceReasons = 50,

    [Description( "OFAC Whitelist Reasons" )]
    OFACWhitelistReasons = 51,

    [Description( "Proof Of Income" )]
    ProofOfIncome = 52,

    [Description( "Partner Classification" )]
    PartnerClassifications = 53,

    /// <summary>
    /// HeardAboutLoanLevels = 54 is a separate member from HeardAboutReasons = 7. Its label marks
    /// it as the loan-level list.
    /// </summary>
    [Description( "Heard About - Loan Level" )]
    HeardAboutLoanLevels = 54,

    [Description( "Time in the U.S." )]
    TimeInTheUs = 55,

    [Description( "Bankruptcy Basis of Claim" )]
    BankruptcyClaimBasis = 56,

    [Description( "Bankruptcy Statement of Intention" )]
    BankruptcyStatementInttention = 57,

    [Description( "Insurance Policy Status" )]
    InsurancePolicyStatus = 58,

    /// <summary>
    /// BankNames = 61 follows the skipped 59 and 60, and the last three members run from 61 to 63.
    /// </summary>
    [Description( "Bank Names" )]
    BankNames = 61,
    
    [Description( "DE Treatment Codes" )]
    DecisionEngineTreatmentCodes = 62,
    
    [Description( "Additional Property Information" )]
    AdditionalPropertyInformation = 63
}
