/*
 * Converts between the general applicant section of the loan form and the application model.
 * LoadConfiguration fetches the phone-type and heard-about option lists, then uses the supplied
 * helper to build each field's configuration and the session to decide whether user creation is
 * offered. MapToApplication writes form data into the application, either as the main applicant or
 * as the co-borrower list. MapToSection reads the main applicant back into form data and fills
 * credentials only for authenticated users who are not third-party.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection
{
	public class GeneralSectionMapper
	{
		private readonly SystemProvider _systemProvider;
		private readonly SessionContext _sessionContext;

		public GeneralSectionMapper(
			SystemProvider systemProvider,
			SessionContext sessionContext)
		{
			_systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
			_sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
		}

		public async Task<GeneralSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
		{
			// Both requests start before either is awaited, so they run concurrently.
			var phoneTypesTask = _systemProvider.GetOptionItems(OptionClass.PhoneTypes, cancellation);
			var heardAboutTypesTask = _systemProvider.GetOptionItems(OptionClass.HeardAboutReasons, cancellation);

			OptionItem[] phoneTypes = await phoneTypesTask;
			OptionItem[] heardAboutTypes = await heardAboutTypesTask;

			// The empty key and value give a "no suffix" choice; each key equals its value.
			var suffixList = new Dictionary<string, string>
			{
				{ "", "" },
				{ "Jr.", "Jr." },
				{ "Sr.", "Sr." },
				{ "II", "II" },
				{ "III", "III" }
			};

			// The Yes/No labels come from resources and map to boolean values.
			var militaryTypesList = new Model.Item<bool>[]
			{
				new Item<bool>() { Name = helper.ResourceString("Yes"), Value = true },
				new Item<bool>() { Name = helper.ResourceString("No"), Value = false }
			};

			var configuration = new GeneralSectionConfiguration
			{
				Title = helper.Title,
				FirstName = helper.CreateField(ApplicationFieldType.FirstName),
				MiddleName = helper.CreateField(ApplicationFieldType.MiddleName),
				LastName = helper.CreateField(ApplicationFieldType.LastName),
				EmailAddress = helper.CreateField(ApplicationFieldType.Email),
				PrimaryPhoneNumber = helper.CreateField(ApplicationFieldType.Phone, "PhoneNumber"),
				BirthDate = helper.CreateField(ApplicationFieldType.Birthdate),
				ConfirmPassword = helper.CreateField(ApplicationFieldType.ConfirmPassword),
				Password = helper.CreateField(ApplicationFieldType.Password),
				ConfirmSSN = helper.CreateField(ApplicationFieldType.ConfirmSsnId, "ConfirmSSN"),
				SSN = helper.CreateField(ApplicationFieldType.SsnId, "SSN"),
				Suffix = helper.CreateField(ApplicationFieldType.Suffix),
				Username = helper.CreateField(ApplicationFieldType.UserName),
				HeardAboutId = helper.CreateOptionField(ApplicationFieldType.HeardAbout, heardAboutTypes),
				IsMilitary = helper.CreateOptionField(ApplicationFieldType.Military, militaryTypesList, "MilitaryStatus"),
				ConsentsTitle = helper.ConsentsHeading,
				ConsentDocuments = helper.CreateConsents(),
				AllowUserCreation = !_sessionContext.IsAuthenticated,
				UseUsaPhoneFormat = helper.Configuration.UseUsaPhoneFormat,
			};

			// Third-party users may create an account even when authenticated, which overrides the
			// default of offering creation only to anonymous sessions.
			if (_sessionContext.UserKind != null && _sessionContext.UserKind == UserKind.ThirdParty)
			{
				configuration.AllowUserCreation = true;
			}

			// The phone type selector reuses the phone number's visibility, so both show or hide
			// together.
			configuration.PrimaryPhoneTypeId = new ApplicationOptionField<OptionItem>
			{
				Visibility = configuration.PrimaryPhoneNumber.Visibility,
				FieldType = ApplicationFieldType.PhoneType,
				Label = helper.ResourceString("PhoneNumberType"),
				Items = helper.BuildOptionsList(ApplicationFieldType.PhoneType, phoneTypes)
			};

			configuration.SuffixSelectList = suffixList;
			configuration.IsTextVerificationEnabled = helper.Configuration.IsTextMessagingEnabled;
			var verificationPhoneConfiguration = helper.GetFieldConfiguration(ApplicationFieldType.VerificationPhoneType);
			// If VerificationPhoneType has no configuration, the list of phone types to verify is
			// empty.
			configuration.PhoneTypesToVerify = verificationPhoneConfiguration?.FieldOptions ?? Array.Empty<uint>();

			return configuration;
		}

		/// <summary>
		/// Each call builds a new applicant with exactly one primary phone, and a null SSN becomes
		/// an empty string. Above one borrower, Coborrowers is replaced by a list holding only this
		/// applicant and Applicant is left untouched; otherwise Applicant is replaced. Example:
		/// numberOfBorrowers 2 sets Coborrowers to [applicant].
		/// </summary>
		public void MapToApplication(ApplicationModel application, GeneralSectionData data, int numberOfBorrowers = 1)
		{
			var applicant = new ApplicantModel
			{
				LocalId = data.ApplicantLocalId,
				FirstName = data.FirstName,
				LastName = data.LastName,
				MiddleName = data.MiddleName,
				Suffix = data.Suffix,
				SSN = data.SSN ?? string.Empty,
				BirthDate = data.BirthDate,
				EmailAddress = data.EmailAddress,
				HeardAboutId = data.HeardAboutId,
				IsMilitary = data.IsMilitary,
				PhoneNumbers = new List<PhoneNumberModel>
				{
					new PhoneNumberModel
					{
						LocalId = data.PrimaryPhoneLocalId,
						IsPrimary = true,
						IsVerified = data.IsPhoneNumberVerified,
						Number = data.PrimaryPhoneNumber,
						TypeId = data.PrimaryPhoneTypeId
					}
				},
				Misc = new ApplicationMiscModel()
				{
					BiocatchSessionId = data.BiocatchSessionId,
					DeviceBlackbox = data.IovationBlackbox
				}
			};

			if( numberOfBorrowers > 1 )
			{
				List<ApplicantModel> coborrowers = new();
				coborrowers.Add( applicant );

				if( coborrowers.Any() )
				{
					application.Coborrowers = coborrowers;
				}
			}
			else
			{
				application.Applicant = applicant;
			}
		}

		/// <summary>
		/// Reads only the main applicant, never the coborrowers. It returns empty data when there
		/// is no applicant.
		/// </summary>
		public GeneralSectionData MapToSection(ApplicationModel application)
		{
			if( application.Applicant == null )
			{
				return new GeneralSectionData();
			}

			// The primary phone is the first non-null phone marked IsPrimary. If there is none,
			// the three phone fields stay null.
			PhoneNumberModel primaryPhone = null;
			if (application.Applicant?.PhoneNumbers?.Count > 0)
			{
				primaryPhone = application.Applicant?.PhoneNumbers?.FirstOrDefault( phone => phone != null && phone.IsPrimary );
			}
			Console.WriteLine("GeneralSectionMapper.MapToSection : Populating General Section");
			var data = new GeneralSectionData
			{
				ApplicantLocalId = application?.Applicant?.LocalId,
				FirstName = application?.Applicant?.FirstName,
				LastName = application?.Applicant?.LastName,
				MiddleName = application?.Applicant?.MiddleName,

				BirthDate = application?.Applicant?.BirthDate,
				EmailAddress = application?.Applicant?.EmailAddress,

				PrimaryPhoneLocalId = primaryPhone?.LocalId,
				PrimaryPhoneNumber = primaryPhone?.Number,
				PrimaryPhoneTypeId = primaryPhone?.TypeId,

				Suffix = application?.Applicant?.Suffix,
				HeardAboutId = application?.Applicant?.HeardAboutId,
				IsMilitary = application?.Applicant?.IsMilitary,

				SelectedConsentDocumentIds = Array.Empty<uint>()
			};
			
			// Username and both SSN fields are prefilled only for authenticated users who are not
			// third-party; for everyone else they stay empty.
			if ( _sessionContext.IsAuthenticated && !(_sessionContext.UserKind != null && _sessionContext.UserKind == UserKind.ThirdParty))
			{
				data.Username = _sessionContext.UserName;
				data.SSN = application.Applicant.SSN;
				data.ConfirmSSN = application.Applicant.SSN;
			}

			return data;
		}
	}
}
