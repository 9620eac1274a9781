/*
 * Holds the display settings for each field of the pre-qualification section, along with its
 * suffix choices, consent documents and phone-verification switches. The mapper's
 * LoadConfiguration fills every property in one pass. MustVerifyPhone then combines
 * IsTextVerificationEnabled and PhoneTypesToVerify to decide whether a chosen phone type needs
 * text verification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection
{
    public class PreQualSectionConfiguration
    {
        public string Title { get; set; }

        public ApplicationField FirstName { get; set; }

        public ApplicationField MiddleName { get; set; }

        public ApplicationField LastName { get; set; }

        public ApplicationField Suffix { get; set; }

        public Dictionary<string, string> SuffixSelectList { get; set; }

        public ApplicationField BirthDate { get; set; }

        public ApplicationField SSN { get; set; }

        public ApplicationField SsnLast4 { get; set; }

        /// <summary>
        /// Its choices come from the same states list that IdState uses.
        /// </summary>
        public ApplicationOptionField<State> StateResidenceId { get; set; }

        public ApplicationField MonthlyIncomeAmount { get; set; }

        public ApplicationField NetPayAmount { get; set; }

        public ApplicationField PrimaryPhoneNumber { get; set; }

        /// <summary>
        /// LoadConfiguration builds this by hand and copies the visibility of PrimaryPhoneNumber,
        /// so the type selector shows or hides with the phone field.
        /// </summary>
        public ApplicationOptionField<OptionItem> PrimaryPhoneTypeId { get; set; }

        public ApplicationField EmailAddress { get; set; }

        public ApplicationOptionField<OptionItem> IdentificationTypeId { get; set; }

        public ApplicationOptionField<State> IdState { get; set; }

        public ApplicationField Number { get; set; }

        public ApplicationField ConfirmationNumber { get; set; }

        public ApplicationField PartnerCustomerId { get; set; }

        public ApplicationField RequiredLoanAmount { get; set; }

        public ApplicationOptionField<OptionItem> PurposeOfLoan { get; set; }

        public ApplicationField ReferralPromoCode { get; set; }

        public ApplicationOptionField<Item<bool>> PreferredLanguage {  get; set; }

        public bool IsTextVerificationEnabled { get; set; }

        /// <summary>
        /// Phone type ids that need text verification; LoadConfiguration sets an empty array when
        /// no field configuration exists for them.
        /// </summary>
        public uint[] PhoneTypesToVerify { get; set; }

        public bool? UseUsaPhoneFormat { get; set; }

        public bool AllowUserCreation { get; set; }

        public string ConsentsTitle { get; set; }

        public ApplicationConsent[] ConsentDocuments { get; set; }

        /// <summary>
        /// Returns true only when a type is given, text verification is on, and the id is in
        /// PhoneTypesToVerify. For example, with the feature on and {2, 5} listed, type 5 gives
        /// true, while type 3 or null gives false.
        /// </summary>
        public bool MustVerifyPhone(uint? phoneTypeId)
        {
            if (phoneTypeId == null) { return false; }
            if (IsTextVerificationEnabled == false) { return false; }
            // The null check keeps Contains from being called on a null array. An empty array also
            // returns false here.
            if (PhoneTypesToVerify == null || PhoneTypesToVerify.Any() == false) { return false; }
            return PhoneTypesToVerify.Contains(phoneTypeId.Value);
        }


    }
}
