/*
 * Income sources without display labels. Names and values 0–6 mirror the V2 Employer IncomeType.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum IncomeType
{
    RegularJob = 0,

    SelfEmployed = 1,

    SsOrDisability = 2,

    RetiredOrPension = 3,

    Other = 4,

    ChildTaxCredit = 5,

    EmploymentInsurance = 6
}
