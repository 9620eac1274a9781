/*
 * Converts the income step between its form data and the application model, and builds the step's
 * form configuration. LoadConfiguration asks the loading helper for one field per input and builds
 * the pay-day pickers through GetDayOfMonth. MapToSection reads an application into
 * IncomeSectionData, and MapToApplication writes the data back. The income model's last-day flags
 * travel in the form data as a special day number, so the two mapping methods must change
 * together.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;

public class IncomeSectionMapper
{
	/// <summary>
	/// Create income section configuration from provided loading helper.
	/// </summary>
	/// <param name="helper">Loading helper.</param>
	/// <param name="cancellation">Cancellation token.</param>
	/// <returns>Configuration.</returns>
	public async Task<IncomeSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
	{
		// Several schedule inputs share the PayFrequency field type and are told apart only by the
		// label name in the last argument. OtherIncomeAmount likewise reuses OtherIncomeSource.
		var configuration = new IncomeSectionConfiguration()
		{
			Title = helper.Title,
			IncomeType = helper.CreateOptionEnumField<IncomeType>(ApplicationFieldType.IncomeType),
			EmployerName = helper.CreateField(ApplicationFieldType.EmployerName),
			EmployerPhone = helper.CreateField(ApplicationFieldType.EmployerPhoneNumber, "EmployerPhone"),
			PayAmount = helper.CreateField(ApplicationFieldType.GrossPay),
			NetPayAmount = helper.CreateField(ApplicationFieldType.NetPay),
			StartDate = helper.CreateField(ApplicationFieldType.EmploymentStartDate),
			LastPayDate = helper.CreateField(ApplicationFieldType.LastPayDate),
			PayrollMethod = helper.CreateOptionEnumField<PayrollMethod>(ApplicationFieldType.PayMethod),
			Frequency = helper.CreateOptionEnumField<PayFrequency>(ApplicationFieldType.PayFrequency),
			SameDaySameWeek = helper.CreateOptionEnumField<MonthlyPayFrequencyType>(ApplicationFieldType.PayFrequency, "SameDaySameWeek"),
			WeekOfMonth = helper.CreateOptionEnumField<WeekOfMonth>(ApplicationFieldType.PayFrequency, "WeekOfMonth"),
			DayOfWeek = helper.CreateOptionEnumField<DayOfWeek>(ApplicationFieldType.PayFrequency, "DayOfWeek"),
			DayOfMonth = GetDayOfMonth(helper, 1, 31, true, "DayOfMonth"),
			DayOfSemiMonthly1 = GetDayOfMonth(helper, 1, 15, false, "DayOfMonth1"),
			DayOfSemiMonthly2 = GetDayOfMonth(helper, 15, 17, true, "DayOfMonth2"),
			OtherIncomeSource = helper.CreateOptionEnumField<IncomeType>(ApplicationFieldType.OtherIncomeSource),
			OtherIncomeAmount = helper.CreateField(ApplicationFieldType.OtherIncomeSource, "OtherIncomeAmount"),
			ConsentsTitle = helper.ConsentsHeading,
			ConsentDocuments = helper.CreateConsents(),
			UseUsaPhoneFormat = helper.Configuration.UseUsaPhoneFormat,
		};

		// Drops the None entry from the week-of-month choices so it cannot be picked.
		configuration.WeekOfMonth.Items = configuration.WeekOfMonth.Items.Where(item => item.Value != WeekOfMonth.None).ToArray();

		return configuration;
	}

	/// <summary>
	/// Create configuration for day of month option fields with consideration of 99 as last day of month.
	/// </summary>
	/// <param name="helper">Loading helper.</param>
	/// <param name="min">Minimum day offset.</param>
	/// <param name="max">Number of days.</param>
	/// <param name="includeLastDay">Include option for last day of month.</param>
	/// <param name="localizedFieldLabelName">Localized field label name.</param>
	/// <returns>Configuration for day of month option fields.</returns>
	private ApplicationOptionField<Item<uint>> GetDayOfMonth(ConfigurationLoadingHelper helper, int min, int max, bool includeLastDay, string localizedFieldLabelName)
	{
		// Range takes a start and a count, not an end. (1, 31) yields 1–31, (1, 15) yields 1–15,
		// and (15, 17) yields 15–31. Each day's label is its own number as text.
		var items = Enumerable.Range(min, max)
			.Select(day => (uint)day)
			.Select(day => new Item<uint>
			{
				Name = day.ToString(),
				Value = day,
			});

		// When requested, a localized last-day choice is added after the numeric days. It carries
		// the last-day number rather than a calendar day.
		if (includeLastDay)
		{
			var lastDayItem = new Item<uint>[]
			{
				new()
				{
					Name = helper.ResourceString("LastDay"),
					Value = IncomeSectionConstants.LastDayNumber,
				},
			};

			items = items.Union(lastDayItem);
		}

		// The label name picks which localized label the picker shows.
		return helper.CreateOptionField<Item<uint>>(ApplicationFieldType.PayFrequency, items.ToArray(), localizedFieldLabelName);
	}

	/// <summary>
	/// Map income section data back onto the application, the reverse of MapToSection: a day of 99
	/// sets the matching last-day flag. With more than one borrower it writes the first co-borrower.
	/// </summary>
	/// <param name="application">Application.</param>
	/// <param name="data">Section data.</param>
	/// <param name="numberOfBorrowers">Number of borrowers.</param>
	public void MapToApplication(ApplicationModel application, IncomeSectionData data, int numberOfBorrowers = 1)
	{
		// Employment and income are built as new objects, so they replace, rather than merge into,
		// whatever models the target borrower held.
		var employment = new EmploymentModel
		{
			LocalId = data.LocalId,
			EmployerName = data.EmployerName,
			ContactPhoneNumber = data.EmployerPhone,
			DateEmployed = data.StartDate,
		};

		// IsDirectDeposit is null when no payroll method was chosen, true for direct deposit and
		// false for any other method, which MapToSection reads back as Check. The day fields keep
		// the last-day number alongside the flag.
		var income = new IncomeModel
		{
			SourceType = data.IncomeType,
			AfterTaxAmount = data.PayAmount,
			NetPayAmount = data.NetPayAmount,
			Frequency = data.Frequency,
			SameDaySameWeek = data.SameDaySameWeek,
			WeekOfMonth = data.WeekOfMonth,
			DayOfWeek = data.DayOfWeek,
			DayOfMonth1 = data.DayOfMonth1,
			DayOfMonth2 = data.DayOfMonth2,
			IsMonthlyLastDay = data.DayOfMonth1 == IncomeSectionConstants.LastDayNumber,
			IsDayOfMonth2Lastday = data.DayOfMonth2 == IncomeSectionConstants.LastDayNumber,
			LastPayDate = data.LastPayDate,
			IsDirectDeposit = data.PayrollMethod.HasValue ? data.PayrollMethod == PayrollMethod.DirectDeposit : null,
			OtherSourceId = data.OtherSourceType,
			OtherAmount = data.OtherSourceAmount,
		};

		// Coborrowers must hold at least one entry here, or the index throws. The primary
		// borrower's employment and income are left unchanged in this case.
		if (numberOfBorrowers > 1)
		{
			application.Coborrowers[0].Employment = employment;
			application.Coborrowers[0].Income = income;
			return;
		}

		application.Employment = employment;
		application.Income = income;
	}

	/// <summary>
	/// Map income section data from application details.
	/// </summary>
	/// <param name="application">Application.</param>
	/// <returns>Section.</returns>
	public IncomeSectionData MapToSection(ApplicationModel application)
	{
		// This reads only the primary borrower's employment and income. If either model is
		// missing, its fields stay null. Consent selections always start as an empty array.
		var data = new IncomeSectionData
		{
			LocalId = application.Employment?.LocalId,
			DayOfMonth1 = application.Income?.DayOfMonth1,
			DayOfMonth2 = application.Income?.DayOfMonth2,
			DayOfWeek = application.Income?.DayOfWeek,
			EmployerName = application.Employment?.EmployerName,
			EmployerPhone = application.Employment?.ContactPhoneNumber,
			Frequency = application.Income?.Frequency,
			IncomeType = application.Income?.SourceType,
			LastPayDate = application.Income?.LastPayDate,
			PayAmount = application.Income?.AfterTaxAmount,
			NetPayAmount = application.Income?.NetPayAmount,
			OtherSourceAmount = application.Income?.OtherAmount,
			OtherSourceType = application.Income?.OtherSourceId,
			StartDate = application.Employment?.DateEmployed,
			SelectedConsentDocumentIds = [],
			WeekOfMonth = application.Income?.WeekOfMonth,
			SameDaySameWeek = application.Income?.SameDaySameWeek,
		};

		// Only one flag is applied. If both flags are true, DayOfMonth1 becomes the last-day
		// number and DayOfMonth2 keeps its stored value.
		if (application.Income?.IsMonthlyLastDay is true)
		{
			data.DayOfMonth1 = IncomeSectionConstants.LastDayNumber;
		}
		else if (application.Income?.IsDayOfMonth2Lastday is true)
		{
			data.DayOfMonth2 = IncomeSectionConstants.LastDayNumber;
		}

		// A null flag leaves PayrollMethod unset, so a round trip through MapToApplication gives
		// null again.
		if (application.Income?.IsDirectDeposit is not null)
		{
			data.PayrollMethod = application.Income.IsDirectDeposit.Value ? PayrollMethod.DirectDeposit : PayrollMethod.Check;
		}

		return data;
	}
}
