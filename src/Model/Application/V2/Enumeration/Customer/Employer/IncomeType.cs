/*
 * Income sources, each with a display label through DescriptionAttribute. Names and values 0–6
 * match the Model IncomeType member for member, so a cast between the two enums keeps the meaning.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2.Enumeration.Customer.Employer;

public enum IncomeType
{
    [Description( "Regular Job" )]
    RegularJob = 0,

    [Description( "Self Employed" )]
    SelfEmployed = 1,

    /// <summary>
    /// This label names two sources joined by a slash, while the member name shortens them.
    /// </summary>
    [Description( "Social Security / Disability" )]
    SsOrDisability = 2,

    [Description( "Retired / Pension" )]
    RetiredOrPension = 3,

    [Description( "Other" )]
    Other = 4,

    [Description( "Child Tax Credit" )]
    ChildTaxCredit = 5,

    [Description( "Employment Insurance" )]
    EmploymentInsurance = 6
}
