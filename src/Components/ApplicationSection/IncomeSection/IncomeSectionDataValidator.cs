/*
 * Validates an income section form with FluentValidation, taking each field's required/visible
 * settings from a configuration object read from the validation context under the key
 * "SectionConfiguration". Field rules run first, then one branch per pay frequency checks the
 * pay-schedule fields. When all schedule inputs and a last pay date are present, that branch runs
 * ValidatePayFrequencyData. That method clears fields the chosen schedule does not use, checks the
 * date locally, and then asks the loan application provider to confirm it. The method writes its
 * outcome as flags onto the data object. The last rule reads those flags, so it must stay declared
 * after every schedule check and after the flag reset at the top.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection
{
    public class IncomeSectionDataValidator : AbstractValidator<IncomeSectionData>
    {
        /// <summary>
        /// Used only by ValidatePayFrequencyData for its two asynchronous lookups: the pay
        /// frequency id and the date match.
        /// </summary>
        private readonly LoanApplicationProvider _loanApplicationProvider;
        private readonly IStringLocalizer<IncomeSectionStrings> _incomeSectionResource;

        public IncomeSectionDataValidator(
            IStringLocalizer<IncomeSectionStrings> incomeSectionResource,
            LoanApplicationProvider loanApplicationProvider)
        {
            _loanApplicationProvider = loanApplicationProvider;
            _incomeSectionResource = incomeSectionResource;

            // Clears the run flag before any pay-schedule check, so the final LastPayDate rule
            // only sees a result from this validation.
            RuleFor(data => data)
                .Must(data =>
                {
                    // Setting a property inside a Must that always returns true lets the reset run
                    // as an ordinary rule, in declaration order, without ever producing an error.
                    data.ValidatePayFrequencyDataHasRun = false;
                    return true;
                });

            RuleFor(data => data.IncomeType)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.IncomeType, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "IncomeTypeRequired");

            RuleFor(data => data.EmployerName)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.EmployerName, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "EmployerNameRequired");

            // Exactly one of the two phone blocks applies, because the two conditions test the
            // same configuration flag against true and against false.
            WhenUseUsaPhoneFormatIs(true, () =>
            {
                RuleFor(data => data.EmployerPhone)
                    .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.EmployerPhone, "SectionConfiguration")
                    .WithResourceMessage(_incomeSectionResource, "EmployerPhoneRequired")
                    .LengthOrEmpty(10)
                    .WithResourceMessage(_incomeSectionResource, "PhoneNumberTenDigits")
                    .OnlyNumbers();
            });

            WhenUseUsaPhoneFormatIs(false, () =>
            {
                // Outside the USA format the phone may have up to 24 characters of digits,
                // hyphens, parentheses and whitespace. Because the pattern ends with *, an empty
                // string also matches it.
                RuleFor(data => data.EmployerPhone)
                    .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.EmployerPhone, "SectionConfiguration")
                    .WithResourceMessage(_incomeSectionResource, "EmployerPhoneRequired")
                    .MaximumLength(24)
                    .Only("^[0-9-()\\s]*$");
            });

            // Gross pay must be above zero and at most 9,999,999.99, so 0 fails with
            // GrossPayIsPositive and 10,000,000 fails with GrossPayTooHigh.
            RuleFor(data => data.PayAmount)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.PayAmount, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "GrossPayRequired")
                .GreaterThan(0).WithResourceMessage(_incomeSectionResource, "GrossPayIsPositive")
                .LessThanOrEqualTo(9999999.99m).WithResourceMessage(_incomeSectionResource, "GrossPayTooHigh");

            // Net pay rules, including the range checks, are skipped entirely when the
            // configuration marks the field neither visible nor required.
            When(
                (data, context) =>
                {
                    var configuration = context.GetConfigurationFromContext<IncomeSectionData, IncomeSectionConfiguration>("SectionConfiguration");
                    return configuration.NetPayAmount.IsVisible || configuration.NetPayAmount.IsRequired;
                },
                () =>
                {
                    RuleFor(data => data.NetPayAmount)
                        .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.NetPayAmount, "SectionConfiguration")
                        .WithResourceMessage(_incomeSectionResource, "NetPayRequired")
                        .GreaterThan(0).WithResourceMessage(_incomeSectionResource, "NetPayIsPositive")
                        .LessThanOrEqualTo(9999999.99m).WithResourceMessage(_incomeSectionResource, "NetPayTooHigh");
                });

            // DateTime.Now.Date is read once, when the rule is built in the constructor. StartDate
            // must fall strictly before that day, while LastPayDate below may equal it.
            RuleFor(data => data.StartDate)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.StartDate, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "EmploymentStartDateRequired")
                .LessThan(DateTime.Now.Date).WithResourceMessage(_incomeSectionResource, "EmploymentStartDateInPast");

            RuleFor(data => data.Frequency)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.Frequency, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "PayFrequencyRequired");


            RuleFor(data => data.LastPayDate)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.LastPayDate, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "LastPayDateRequired")
                .LessThanOrEqualTo(DateTime.Now.Date).WithResourceMessage(_incomeSectionResource, "LastPayDateInPast");

            RuleFor(data => data.OtherSourceType)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.OtherIncomeSource, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "OtherIncomeSourceRequired");

            RuleFor(data => data.OtherSourceAmount)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.OtherIncomeAmount, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "OtherIncomeAmountRequired")
                .GreaterThan(0).WithResourceMessage(_incomeSectionResource, "OtherIncomeAmountPositive")
                .LessThanOrEqualTo(9999999.99m).WithResourceMessage(_incomeSectionResource, "OtherIncomeAmountTooHigh");

            RuleFor(data => data.SelectedConsentDocumentIds)
                .RequireSelectedDocumentWhenConfigured((IncomeSectionConfiguration configuration) => configuration.ConsentDocuments, _incomeSectionResource, "ConsentsRequired", "SectionConfiguration");

            //Pay Method
            RuleFor(data => data.PayrollMethod)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.PayrollMethod, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "PayMethodRequired");

            #region when BIWEEKLY or WEEKLY
            // Weekly and biweekly schedules need only a weekday, and its requiredness follows the
            // configuration's Frequency entry rather than a separate DayOfWeek entry.
            When(data => data.Frequency == PayFrequency.Weekly || data.Frequency == PayFrequency.BiWeekly, () =>
            {
                RuleFor(data => data.DayOfWeek)
                .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.Frequency, "SectionConfiguration")
                .WithResourceMessage(_incomeSectionResource, "DayOfWeekRequired");

                // The asynchronous schedule check runs only when every input it compares is
                // present, so ValidatePayFrequencyData is never reached here without a last pay
                // date.
                When(
                    (data) =>
                    {
                        return data.LastPayDate.HasValue && data.DayOfWeek.HasValue;
                    },
                    () =>
                    {
                        // No message is attached, so a false result from this check reports
                        // FluentValidation's default message on the whole object. The localized
                        // date message comes from the final rule.
                        RuleFor(data => data)
                            .MustAsync(ValidatePayFrequencyData);
                    });
            });
            #endregion

            #region when MONTHLY
            When(data => data.Frequency == PayFrequency.Monthly, () =>
            {
                // Monthly pay is either a fixed day of the month (SameDay) or an nth weekday
                // (SameWeek). Each branch requires and checks only its own fields.
                When(data => data.SameDaySameWeek == MonthlyPayFrequencyType.SameDay, () =>
                {
                    RuleFor(data => data.DayOfMonth1).HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.Frequency, "SectionConfiguration")
                       .WithResourceMessage(_incomeSectionResource, "DayOfMonthRequired");

                    When(
                       (data) =>
                       {
                           return data.LastPayDate.HasValue && data.DayOfMonth1.HasValue;
                       },
                       () =>
                       {
                           RuleFor(data => data)
                               .MustAsync(ValidatePayFrequencyData);
                       });
                });

                When(data => data.SameDaySameWeek == MonthlyPayFrequencyType.SameWeek, () =>
                {
                    RuleFor(data => data.DayOfWeek)
                    .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.Frequency, "SectionConfiguration")
                    .WithResourceMessage(_incomeSectionResource, "DayOfWeekRequired");

                    RuleFor(data => data.WeekOfMonth)
                    .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.Frequency, "SectionConfiguration")
                    .WithResourceMessage(_incomeSectionResource, "WeekOfMonthRequired");

                    When(
                       (data) =>
                       {
                           return data.LastPayDate.HasValue && data.DayOfWeek.HasValue && data.WeekOfMonth.HasValue;
                       },
                       () =>
                       {
                           RuleFor(data => data)
                               .MustAsync(ValidatePayFrequencyData);
                       });
                });
            });
            #endregion
            #region when SemiMONTHLY
            When(data => data.Frequency == PayFrequency.SemiMonthly, () =>
            {
                // Semimonthly pay needs both days of the month, and both are required under the
                // Frequency configuration entry.
                RuleFor(data => data.DayOfMonth1)
                    .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.Frequency, "SectionConfiguration")
                    .WithResourceMessage(_incomeSectionResource, "DayOfMonth1Required");
                RuleFor(data => data.DayOfMonth2)
                  .HasValueWhenApplicationFieldRequired((IncomeSectionConfiguration configuration) => configuration.Frequency, "SectionConfiguration")
                  .WithResourceMessage(_incomeSectionResource, "DayOfMonth2Required");

                When(
                   (data) =>
                   {
                       return data.LastPayDate.HasValue && data.DayOfMonth1.HasValue && data.DayOfMonth2.HasValue;
                   },
                   () =>
                   {
                       RuleFor(data => data)
                           .MustAsync(ValidatePayFrequencyData);
                   });
            });
            #endregion

            // HasRun is set only after a last pay date was compared, so LastPayDate is non-null
            // whenever this rule runs. That makes Null() fail every time, which attaches the
            // localized mismatch message to LastPayDate. The flags reach this combination when the
            // frequency was accepted but the date was not.
            When(data => !data.LastPayDateOK && data.PayFrequencyOK && data.ValidatePayFrequencyDataHasRun,
                () => RuleFor(data => data.LastPayDate)
                    .Null()
                    .WithResourceMessage(_incomeSectionResource, "LastPayDateDoesNotMatchPayFrequency"));

        }
        /// <summary>
        /// Returns whether the last pay date fits the schedule. It also mutates the data: it clears
        /// schedule fields the chosen frequency does not use, sets the two last-day flags, and
        /// records PayFrequencyOK, LastPayDateOK and ValidatePayFrequencyDataHasRun.
        /// </summary>
        private async Task<bool> ValidatePayFrequencyData(IncomeSectionData incomeSectionData, CancellationToken cancellation)
        {
            // Both flags start false on every call, so a value left over from an earlier
            // validation cannot leak into this result.
            incomeSectionData.PayFrequencyOK = false;
            incomeSectionData.LastPayDateOK = false;

            // Clearing the unused fields means the provider call below receives only the values
            // that belong to the selected schedule. For example, switching from weekly to
            // semimonthly drops the stored weekday.
            if (incomeSectionData.Frequency.HasValue)
            {
                if (incomeSectionData.Frequency == PayFrequency.Monthly)
                {
                    if (incomeSectionData.SameDaySameWeek == MonthlyPayFrequencyType.SameDay)
                    {
                        incomeSectionData.DayOfMonth2 = null;
                        incomeSectionData.DayOfWeek = null;
                        incomeSectionData.WeekOfMonth = null;
                    }
                    else if (incomeSectionData.SameDaySameWeek == MonthlyPayFrequencyType.SameWeek)
                    {
                        incomeSectionData.DayOfMonth1 = null;
                        incomeSectionData.DayOfMonth2 = null;
                    }
                }
                else if (incomeSectionData.Frequency == PayFrequency.Weekly || incomeSectionData.Frequency == PayFrequency.BiWeekly)
                {
                    incomeSectionData.DayOfMonth1 = null;
                    incomeSectionData.DayOfMonth2 = null;
                }
                else if (incomeSectionData.Frequency == PayFrequency.SemiMonthly)
                {
                    incomeSectionData.DayOfWeek = null;
                }
            }

            if (incomeSectionData.LastPayDate.HasValue)
            {
                DateTime date = incomeSectionData.LastPayDate.Value;

                // Comparing against IncomeSectionConstants.LastDayNumber turns the choice into a
                // flag. The Monthly same-day case then uses that flag to accept the actual last
                // day of any month, whatever its length.
                if (incomeSectionData.DayOfMonth1 == IncomeSectionConstants.LastDayNumber)
                {
                    incomeSectionData.IsMonthlyLastDay = true;
                }
                else
                {
                    incomeSectionData.IsMonthlyLastDay = false;
                }

                if (incomeSectionData.DayOfMonth2 == IncomeSectionConstants.LastDayNumber)
                {
                    incomeSectionData.IsDayOfMonth2Lastday = true;
                }
                else
                {
                    incomeSectionData.IsDayOfMonth2Lastday = false;
                }

                // The local check runs before any remote call, and a mismatch returns early so the
                // provider is never asked.
                bool datesMatchPayFrequency = false;

                switch (incomeSectionData.Frequency)
                {
                    case PayFrequency.Weekly:
                    case PayFrequency.BiWeekly:
                        // The casts compare the underlying numbers, so a match requires the
                        // model's weekday values to line up with System.DayOfWeek numbering, where
                        // Sunday is 0.
                        if ((long?)incomeSectionData.DayOfWeek == (long)date.DayOfWeek)
                        {
                            datesMatchPayFrequency = true;
                            break;
                        }
                        break;
                    case PayFrequency.SemiMonthly:
                        if ((long?)incomeSectionData.DayOfMonth1 == date.Day)
                        {
                            datesMatchPayFrequency = true;
                        }
                        if (incomeSectionData.IsDayOfMonth2Lastday)
                        {
                            // Adding a day and landing on day 1 means the date is the month's last
                            // day. For example, 29 Feb 2024 plus one day is 1 Mar, and 30 Apr plus
                            // one day is 1 May.
                            if (date.AddDays(1).Day == 1)
                            {
                                datesMatchPayFrequency = true;
                                break;
                            }
                        }
                        if ((long?)incomeSectionData.DayOfMonth2 == date.Day)
                        {
                            datesMatchPayFrequency = true;
                        }
                        break;
                    case PayFrequency.Monthly:
                        if (incomeSectionData.SameDaySameWeek == MonthlyPayFrequencyType.SameDay)
                        {
                            if (incomeSectionData.IsMonthlyLastDay)
                            {
                                if (date.AddDays(1).Day == 1)
                                {
                                    datesMatchPayFrequency = true;
                                    break;
                                }
                            }
                            if ((long?)incomeSectionData.DayOfMonth1 == date.Day)
                            {
                                datesMatchPayFrequency = true;
                            }
                        }
                        else if (incomeSectionData.SameDaySameWeek == MonthlyPayFrequencyType.SameWeek)
                        {
                            // Each week-of-month test uses month boundaries seven days apart.
                            // First means seven days earlier is a different month (days 1–7).
                            // Second means 7 days back stays in the month but 14 does not (days
                            // 8–14). Third covers days 15–21 and Fourth covers days 22–28. Last
                            // means seven days later is a different month. For example, Friday 9th
                            // with Second: the 2nd is the same month and the 26th of the prior
                            // month is not, so it matches.
                            if ((long?)incomeSectionData.DayOfWeek == (long)date.DayOfWeek)
                            {
                                if (incomeSectionData.WeekOfMonth == WeekOfMonth.First)
                                {
                                    if (date.AddDays(-7).Month != date.Month) { datesMatchPayFrequency = true; break; }
                                }
                                if (incomeSectionData.WeekOfMonth == WeekOfMonth.Second)
                                {
                                    if (date.AddDays(-7).Month == date.Month)
                                    {
                                        if (date.AddDays(-14).Month != date.Month) { datesMatchPayFrequency = true; break; }
                                    }
                                }
                                if (incomeSectionData.WeekOfMonth == WeekOfMonth.Third)
                                {
                                    if (date.AddDays(-14).Month == date.Month)
                                    {
                                        if (date.AddDays(-21).Month != date.Month) { datesMatchPayFrequency = true; break; }
                                    }
                                }
                                if (incomeSectionData.WeekOfMonth == WeekOfMonth.Fourth)
                                {
                                    if (date.AddDays(-21).Month == date.Month)
                                    {
                                        if (date.AddDays(-28).Month != date.Month) { datesMatchPayFrequency = true; break; }
                                    }
                                }
                                if (incomeSectionData.WeekOfMonth == WeekOfMonth.Last)
                                {
                                    if (date.AddDays(7).Month != date.Month) { datesMatchPayFrequency = true; break; }
                                }
                            }
                        }
                        break;
                }

                // Marking the frequency accepted but the date rejected is the exact combination
                // the final rule needs to raise LastPayDateDoesNotMatchPayFrequency.
                if (!datesMatchPayFrequency)
                {
                    //Early out. Date doesn't match payFrequency. No point in calling API
                    incomeSectionData.ValidatePayFrequencyDataHasRun = true;
                    incomeSectionData.PayFrequencyOK = true;
                    incomeSectionData.LastPayDateOK = false;
                    return incomeSectionData.LastPayDateOK;
                }

                // The provider receives the whole data object, after the irrelevant fields were
                // cleared above, and returns an id for the schedule it describes.
                uint payFrequestId = await _loanApplicationProvider.GetPayFrequencyId(incomeSectionData, cancellation);

                // The run flag is set only once the provider has answered, so an exception from
                // the call leaves it false and the final rule stays silent.
                incomeSectionData.ValidatePayFrequencyDataHasRun = true;

                // A non-zero id means the schedule was recognized, and the provider then decides
                // whether this particular date falls on it.
                if (payFrequestId != 0)
                {
                    incomeSectionData.PayFrequencyOK = true;
                    incomeSectionData.LastPayDateOK = await _loanApplicationProvider.GetDateMatchesPayFrequency(payFrequestId, incomeSectionData.LastPayDate.Value, cancellation);
                }
                else
                {
                    // With an id of 0 the schedule was not recognized, and the date is treated as
                    // OK. The method returns true and the final rule's condition is false.
                    incomeSectionData.PayFrequencyOK = false;
                    incomeSectionData.LastPayDateOK = true;
                }

                return incomeSectionData.LastPayDateOK;
            }

            // Reached only without a last pay date, which the When guards above already exclude.
            // In that case the run flag stays false and both status flags keep the false values
            // set above.
            return false;
        }

        /// <summary>
        /// Wraps When so that a block of rules applies only when the configuration's
        /// UseUsaPhoneFormat equals the given value. The configuration is read from the context on
        /// each validation, not when the rules are built.
        /// </summary>
        private void WhenUseUsaPhoneFormatIs(bool value, Action action)
        {
            When((data, context) =>
            {
                var configuration = context.GetConfigurationFromContext<IncomeSectionData, IncomeSectionConfiguration>("SectionConfiguration");
            return configuration.UseUsaPhoneFormat == value;
            }, action);
        }
    }
}
