/*
 * Insurance coverage choices with labels. NotAvailable = 0 is the default and is distinct from
 * None = 1, so an unset value never reads as None.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum InsuranceCoverageType
{
    [Description( "Not Available" )]
    NotAvailable = 0,
    [Description( "None" )]
    None = 1,
    [Description( "Full" )]
    Full = 2,
    [Description( "Comprehensive" )]
    Comprehensive = 3,
    [Description( "Liability" )]
    Liability = 4,
    [Description( "Other" )]
    Other = 5
}
