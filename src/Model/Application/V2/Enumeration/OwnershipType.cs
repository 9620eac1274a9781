/*
 * Housing ownership choices with display labels. NotSpecified = 0 covers an unset field, a case
 * the Model OwnershipType, which starts at 1, has no member for.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration;

public enum OwnershipType
{
    [Description( "Not Specified" )]
    NotSpecified = 0,

    [Description( "Own" )]
    Own = 1,

    [Description( "Rent" )]
    Rent = 2
}
