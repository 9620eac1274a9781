/*
 * Declares two labelled enums for customer portal settings: a category list and a list of
 * individual setting keys. Both start at None = 0, labelled Default Value, as the unset value.
 * Setting values are explicit and not contiguous, so only the declared numbers name members.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum CustomerPortalConfigurationCategoryType
{
    [Description( "Default Value" )]
    None = 0,
    
    [Description( "Branding" )]
    Branding = 1,
    
    [Description( "Messaging" )]
    Messaging = 2,
    
    [Description( "Features" )]
    Features = 3,
    
    [Description( "Support" )]
    Support = 4
}

public enum CustomerPortalConfigurationType
{
    [Description( "Default Value" )]
    None = 0,
    
    [Description( "Company Logo" )]
    CompanyLogo = 1,

    [Description( "Available Funds" )]
    AvailableFunds = 2,

    [Description( "No Active Loan" )]
    NoActiveLoan = 3,

    [Description( "Home Page Marketing" )]
    HomePageMarketing = 4,

    [Description( "Support Number" )]
    SupportNumber = 5,

    [Description( "Support Url" )]
    SupportUrl = 6,

    [Description( "Maximum Days For Future Payments" )]
    MaximumDaysForFuturePayments = 7,

    [Description( "Primary Color" )]
    PrimaryColor = 8,

    [Description( "Accent Color" )]
    AccentColor = 9,

    [Description( "New Loan Button Text" )]
    NewLoanButtonText = 10,

    /// <summary>
    /// The labels here and on the flags below spell out the full behaviour, while the member names
    /// shorten it.
    /// </summary>
    [Description( "Disable Make a Payment When an ACH is Scheduled" )]
    DisableMakePaymentWhenACHScheduled = 11,

    [Description( "Hide Get Cash Now" )]
    HideGetCashNow = 12,

    [Description( "Enroll Auto Pay" )]
    EnrollAutoPay = 13,

    [Description( "Home Page Application Message" )]
    HomePageApplicationMessage = 14,

    [Description( "Disable Get Cash Now When a Customer has an Item in Collections" )]
    DisableGetCashNowWhenInCollections = 15,
    
    /// <summary>
    /// Numbering jumps from 15 to 25 here. Values 16–24 name no member, and Enum.IsDefined returns
    /// false for them.
    /// </summary>
    [Description( "Application Source" )]
    ApplicationSource = 25,

     [Description( "Mobile Number As UserName" )]
    MobileNumberAsUserName = 26,

    [Description( "New Loan Application UI" )]
    NewLoanApplicationUI = 27,

    [Description( "Customer Portal Bank Connect URL" )]
    CustomerPortalBankConnectURL = 28,

    [Description( "Lock Mobile Account After Failed Attempts" )]
    LockMobileAccountAfterFailedAttempts = 29,

    [Description( "Customer Portal Support Contact Number Preference" )]
    SupportNumberPreference = 30,

    [Description( "Duration Of Lock On Mobile Account" )]
    MobileLockDuration = 31,
    
    /// <summary>
    /// A second jump, from 31 to 44, leaves 32–43 undefined as well. This label starts with a
    /// space, which an exact comparison against the label text must include.
    /// </summary>
    [Description( " Loan Offers Page: Funding Method" )]
    FundingMethod = 44,
    
    /// <summary>
    /// The last member is 45, so a cast from any value above 45 is also undefined.
    /// </summary>
    [Description( "Loans Offers Page: Electronic Auto Payment" )]
    ElectronicAutoPayment = 45
}
