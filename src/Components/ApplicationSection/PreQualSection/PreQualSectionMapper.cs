/*
 * Builds the pre-qualification section's configuration and moves its data to and from the
 * application model. LoadConfiguration fetches the states, ID type, phone type and loan purpose
 * lookups from SystemProvider. It then asks the ConfigurationLoadingHelper to create each field
 * from its ApplicationFieldType. MapToSection reads ApplicationModel.PreQualification into a
 * PreQualSectionData, and MapToApplication writes one back. Both create the PreQualModel when it
 * is missing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection
{
    public class PreQualSectionMapper
    {
        private readonly SystemProvider _systemProvider;
        private readonly SessionContext _sessionContext;

        /// <summary>
        /// Both dependencies are required; a null argument throws ArgumentNullException.
        /// </summary>
        public PreQualSectionMapper(SystemProvider systemProvider, SessionContext sessionContext)
        {
            _systemProvider = systemProvider 
                ?? throw new ArgumentNullException(nameof(systemProvider));

            _sessionContext = sessionContext
                ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        public async Task<PreQualSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
        {
            Console.WriteLine($"PrequalSectionMapper.LoadConfiguration : Load Prequal configuration");

            // These three lookups are all started before the first await, so they can be in flight
            // together. The purpose-of-loan lookup below is started only after all three have
            // completed.
            var statesTask = _systemProvider.GetStates(cancellation);
            var identificationTypesTask = _systemProvider.GetOptionItems(OptionClass.CustomerIdTypes, cancellation);
            var phoneTypesTask = _systemProvider.GetOptionItems(OptionClass.PhoneTypes, cancellation);

            var states = await statesTask;
            var identificationTypes = await identificationTypesTask;
            var phoneTypes = await phoneTypesTask;
            var purposes = await _systemProvider.GetOptionItems(OptionClass.PurposeOfLoan, cancellation);
            // Each suffix is both key and display text. The leading empty entry gives a blank
            // choice for applicants without a suffix.
            var suffixeSelectList = new Dictionary<string, string>
            {
                {"", "" },
                {"Jr.", "Jr." },
                {"Sr.", "Sr." },
                {"II", "II" },
                {"III", "III" }
            };
            // The fetched states list supplies both the residence and the ID-state choices. The
            // phone-type field and the verification settings are set after this initializer
            // because they read values it produces.
            var configuration = new PreQualSectionConfiguration
            {
                Title = helper.Title,

                FirstName = helper.CreateField(ApplicationFieldType.PreQualFirstName),
                MiddleName = helper.CreateField(ApplicationFieldType.PreQualMiddleName),
                LastName = helper.CreateField(ApplicationFieldType.PreQualLastName),

                Suffix = helper.CreateField(ApplicationFieldType.PreQualSuffix),
                SuffixSelectList = suffixeSelectList,

                PrimaryPhoneNumber = helper.CreateField(ApplicationFieldType.PreQualPhone, "PreQualPhone"),                

                BirthDate = helper.CreateField(ApplicationFieldType.PreQualBirthDate),

                SSN = helper.CreateField(ApplicationFieldType.PreQualSsn, "PreQualSSN"),
                SsnLast4 = helper.CreateField(ApplicationFieldType.PreQualSsnLast4, "PreQualSsnLast4"),
                StateResidenceId = helper.CreateOptionField<State>(ApplicationFieldType.PreQualStateOfResidence, states.Items, "PreQualStateOfResidenceId"),

                EmailAddress = helper.CreateField(ApplicationFieldType.PreQualEmailAddress),

                MonthlyIncomeAmount = helper.CreateField(ApplicationFieldType.PreQualMonthlyIncome),
                NetPayAmount = helper.CreateField(ApplicationFieldType.PreQualNetPay),

                IdentificationTypeId = helper.CreateOptionField(ApplicationFieldType.PreQualIdType, identificationTypes),
                IdState = helper.CreateOptionField<State>(ApplicationFieldType.PreQualStateInId, states.Items),
                Number = helper.CreateField(ApplicationFieldType.PreQualIdNumber),
                ConfirmationNumber = helper.CreateField(ApplicationFieldType.PreQualConfirmIdNumber),

                PartnerCustomerId = helper.CreateField(ApplicationFieldType.PreQualPartnerCustomerId),

                PurposeOfLoan = helper.CreateOptionField(ApplicationFieldType.PreQualPurposeOfLoan, purposes),

                ReferralPromoCode = helper.CreateField(ApplicationFieldType.PreQualReferralCodePromoCode, "PreQualReferralPromoCode"),
                RequiredLoanAmount = helper.CreateField(ApplicationFieldType.PreQualRequestedLoanAmount),
                UseUsaPhoneFormat = helper.Configuration.UseUsaPhoneFormat,

                ConsentsTitle = helper.ConsentsHeading,
                ConsentDocuments = helper.CreateConsents()
            };

            // This field is built without CreateOptionField so that it takes its visibility from
            // PrimaryPhoneNumber. That is why it must come after the initializer that creates
            // PrimaryPhoneNumber. Its label and items still come from the helper.
            configuration.PrimaryPhoneTypeId = new ApplicationOptionField<OptionItem>
            {
                Visibility = configuration.PrimaryPhoneNumber.Visibility,
                FieldType = ApplicationFieldType.PreQualPhoneType,
                Label = helper.ResourceString("PreQualPhoneType"),
                Items = helper.BuildOptionsList(ApplicationFieldType.PreQualPhoneType, phoneTypes)
            };

            // Together with PhoneTypesToVerify, this feeds MustVerifyPhone; if either is off or
            // empty, no phone type needs verification.
            configuration.IsTextVerificationEnabled = helper.Configuration.IsTextMessagingEnabled;
            // When no configuration exists for the verification phone type, the null-conditional
            // yields null. The fallback then stores an empty array, so MustVerifyPhone returns
            // false for every type.
            configuration.PhoneTypesToVerify = helper.GetFieldConfiguration(ApplicationFieldType.PreQualVerificationPhoneType)?.FieldOptions 
                ?? Array.Empty<uint>();

            return configuration;
        }

        /// <summary>
        /// Overwrites each listed PreQualModel field with the section value, including nulls, so a
        /// blank entry clears what was stored. Title, IsSSNReadOnly, PreferredLanguage and
        /// IsPhoneNumberVerified are not written.
        /// </summary>
        public void MapToApplication(ApplicationModel application, PreQualSectionData data)
        {
            Console.WriteLine($"PrequalSectionMapper.MapToApplication : Map to application Prequal data");

            // A missing PreQualModel is created first, so the assignments below always have a
            // target.
            if (application.PreQualification == null) { application.PreQualification = new PreQualModel(); }
         
            application.PreQualification.FirstName = data.FirstName;
            application.PreQualification.Middlename = data.MiddleName;
            application.PreQualification.LastName = data.LastName;
            application.PreQualification.Suffix = data.Suffix;

            application.PreQualification.PrimaryPhoneNumber = data.PrimaryPhoneNumber;
            application.PreQualification.PrimaryPhoneTypeId = data.PrimaryPhoneTypeId;

            application.PreQualification.BirthDate = data.BirthDate;
            application.PreQualification.SSN = data.SSN;
            application.PreQualification.SsnLast4 = data.SsnLast4;
            application.PreQualification.StateResidenceId = data.StateResidenceId;
            application.PreQualification.MonthlyIncomeAmount = data.MonthlyIncomeAmount;
            application.PreQualification.NetPayAmount = data.NetPayAmount;
            application.PreQualification.EmailAddress = data.EmailAddress;
            application.PreQualification.IdentificationTypeId = data.IdentificationTypeId;
            application.PreQualification.IdStateAbbreviation = data.IdStateAbbreviation;
            application.PreQualification.Number = data.Number;
            application.PreQualification.ConfirmNumber = data.ConfirmNumber;
            application.PreQualification.PartnerCustomerId = data.PartnerCustomerId;
            application.PreQualification.PurposeOfLoanId = data.PurposeOfLoanId;
            application.PreQualification.ReferralPromoCode = data.ReferralPromoCode;
            application.PreQualification.RequiredLoanAmount = data.RequiredLoanAmount;
            application.PreQualification.HasBeenSubmitted = data.HasBeenSubmitted;
            application.PreQualification.SelectedConsentDocumentIds = data.SelectedConsentDocumentIds;
        }

        public PreQualSectionData MapToSection(ApplicationModel application)
        {
            // Without an applicant, an empty data object is returned and the model is left
            // untouched. Otherwise a missing PreQualModel is created on the application itself, so
            // reading the section can change the model.
            if(application.Applicant == null) { return new PreQualSectionData(); }
            if(application.PreQualification == null) { application.PreQualification = new PreQualModel(); }

            Console.WriteLine($"PrequalSectionMapper.MapToSection : Populating Prequal Section");

            // PreQualification is non-null from here on, so the null-conditional operators below
            // never short-circuit. IsSSNReadOnly becomes true for any stored non-empty SSN, and
            // the ID state is upper-cased. ConfirmNumber, PreferredLanguage and
            // IsPhoneNumberVerified are left at their defaults.
            return new PreQualSectionData
            {
                FirstName = application?.PreQualification?.FirstName,
                MiddleName = application?.PreQualification?.Middlename,
                LastName = application?.PreQualification?.LastName,
                Suffix = application?.PreQualification?.Suffix,

                PrimaryPhoneNumber = application.PreQualification.PrimaryPhoneNumber,
                PrimaryPhoneTypeId = application.PreQualification.PrimaryPhoneTypeId,

                BirthDate = application?.PreQualification?.BirthDate,
                SSN = application?.PreQualification?.SSN,
                SsnLast4 = application?.PreQualification?.SsnLast4,
                IsSSNReadOnly = !string.IsNullOrEmpty(application.PreQualification.SSN),

                StateResidenceId = application?.PreQualification?.StateResidenceId,
                MonthlyIncomeAmount = application?.PreQualification?.MonthlyIncomeAmount,
                NetPayAmount = application?.PreQualification?.NetPayAmount,
                EmailAddress = application?.PreQualification?.EmailAddress,

                IdentificationTypeId = application?.PreQualification?.IdentificationTypeId,
                IdStateAbbreviation = application?.PreQualification?.IdStateAbbreviation?.ToUpper(),
                Number = application?.PreQualification?.Number,
                PartnerCustomerId = application?.PreQualification?.PartnerCustomerId,
                PurposeOfLoanId = application?.PreQualification?.PurposeOfLoanId,

                ReferralPromoCode = application.PreQualification.ReferralPromoCode,
                RequiredLoanAmount = application?.PreQualification?.RequiredLoanAmount,
                HasBeenSubmitted = application.PreQualification.HasBeenSubmitted,
                SelectedConsentDocumentIds = application.PreQualification.SelectedConsentDocumentIds

            };
        }
    }
}
