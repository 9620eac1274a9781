using System.ComponentModel;

namespace Zenlaria.Lms.Api.Enumeration.LoanApplication;

/// <summary>
/// Status of a loan application, read as a number from GetApplicationStatus. This is the project's
/// V2 ApplicationStatus moved here, with the Complete and AppOffered statuses the pages check.
/// None is zero; numbers are not in workflow order, so compare statuses by member, not by size.
/// </summary>
public enum ApplicationStatus
{
    [Description( "None" )]
    None = 0,

    [Description( "In Progress" )]
    InProgress = 1,

    [Description( "Offer Submitted" )]
    OfferSubmitted = 2,

    [Description( "Withdrawn" )]
    Withdrawn = 3,

    [Description( "Application Submitted" )]
    ApplicationSubmitted = 4,

    [Description( "Submit Error" )]
    SubmitError = 5,

    [Description( "Expired" )]
    Expired = 6,

    [Description( "Application Created" )]
    AppCreated = 7,

    [Description( "Denied" )]
    Denied = 8,

    [Description( "Offer not Presented" )]
    OfferNotPresented = 9,
    
    /// <summary>
    /// InPreQual is 10, though pre-qualification comes before the other stages.
    /// </summary>
    [Description( "Pre-Qualification" )]
    InPreQual = 10,

    Complete = 11,

    AppOffered = 12
}
