/*
 * Pay schedules whose Description labels equal their names. Values 0–3 match the Model
 * PayFrequency member for member.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration;

public enum PayFrequency
{
    [Description( "Weekly" )]
    Weekly = 0,

    [Description( "BiWeekly" )]
    BiWeekly = 1,

    [Description( "SemiMonthly" )]
    SemiMonthly = 2,

    [Description( "Monthly" )]
    Monthly = 3
}
