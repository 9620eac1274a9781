/*
 * Levels of visibility for an application field, each with a Description label. No member has the
 * value 0, so an unset field of this type names no level.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration;

public enum ApplicationFieldVisibility
{
    [Description( "Hidden" )]
    Hidden = 1,

    [Description( "Optional" )]
    Optional = 2,

    [Description( "Required" )]
    Required = 3
}
