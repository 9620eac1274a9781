/*
 * Groups the settings for each input of the income form: plain fields for text, amounts and dates,
 * option fields typed by the enum or number choices they offer, plus titles and consents.
 */
using System;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;

public class IncomeSectionConfiguration
{
    public string Title { get; set; }

    public ApplicationOptionField<EnumOption<IncomeType>> IncomeType { get; set; }

    public ApplicationField EmployerName { get; set; }

    public ApplicationField EmployerPhone { get; set; }

    public ApplicationField PayAmount { get; set; }

    public ApplicationField NetPayAmount { get; set; }

    public ApplicationOptionField<EnumOption<PayFrequency>> Frequency { get; set; }

    public ApplicationOptionField<EnumOption<MonthlyPayFrequencyType>> SameDaySameWeek { get; set; }

    public ApplicationOptionField<EnumOption<WeekOfMonth>> WeekOfMonth { get; set; }

    public ApplicationOptionField<EnumOption<System.DayOfWeek>> DayOfWeek { get; set; }

    /// <summary>
    /// Day-of-month choices are unsigned numbers rather than enum options.
    /// </summary>
    public ApplicationOptionField<Item<uint>> DayOfMonth { get; set; }

    /// <summary>
    /// The first and second semi-monthly pay days get separate option lists.
    /// </summary>
    public ApplicationOptionField<Item<uint>> DayOfSemiMonthly1 { get; set; }

    public ApplicationOptionField<Item<uint>> DayOfSemiMonthly2 { get; set; }

    public ApplicationField StartDate { get; set; }

    public ApplicationField LastPayDate { get; set; }

    public ApplicationOptionField<EnumOption<PayrollMethod>> PayrollMethod { get; set; }

    public string ConsentsTitle { get; set; }

    public ApplicationConsent[] ConsentDocuments { get; set; }

    /// <summary>
    /// Nullable, so the phone format can stay unset as well as true or false.
    /// </summary>
    public bool? UseUsaPhoneFormat { get; set; }

    /// <summary>
    /// Reuses the IncomeType enum, so other sources choose from the main income types.
    /// </summary>
    public ApplicationOptionField<EnumOption<IncomeType>> OtherIncomeSource { get; set; }
    public ApplicationField OtherIncomeAmount { get; set; }
}
