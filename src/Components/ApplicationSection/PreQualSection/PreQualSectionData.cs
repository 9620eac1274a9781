/*
 * Holds the values entered in the pre-qualification section. The mapper copies them to and from
 * the application's PreQualModel, and IsSSNReadOnly is derived while loading.
 */
using System;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection
{
    public class PreQualSectionData
    {
        public string Title { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Suffix { get; set; }

        public DateTime? BirthDate { get; set; }

        public string SSN { get; set; }

        public string SsnLast4 { get; set; }

        /// <summary>
        /// MapToSection sets this to true when the stored application already has a non-empty SSN;
        /// MapToApplication never writes it back.
        /// </summary>
        public bool IsSSNReadOnly {  get; set; }

        public string StateResidenceId { get; set; }

        public decimal? MonthlyIncomeAmount { get; set; }

        public decimal? NetPayAmount { get; set; }

        public string PrimaryPhoneNumber { get; set; }

        /// <summary>
        /// This is the value to pass to the configuration's MustVerifyPhone.
        /// </summary>
        public uint? PrimaryPhoneTypeId { get; set; }

        public string EmailAddress { get; set; }

        public uint? IdentificationTypeId { get; set; }

        /// <summary>
        /// MapToSection fills this upper-cased, so "tx" comes back as "TX".
        /// </summary>
        public string IdStateAbbreviation { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// MapToSection does not fill this, so it is null when the section is loaded from a saved
        /// application, even though MapToApplication copies it to the model.
        /// </summary>
        public string ConfirmNumber { get; set; }
        public string PartnerCustomerId { get; set; }
        public decimal? RequiredLoanAmount { get; set; }

        public uint? PurposeOfLoanId { get; set; }

        public string? ReferralPromoCode { get; set; }

        public bool HasBeenSubmitted {  get; set; }
        /// <summary>
        /// Neither mapper method reads or writes this or IsPhoneNumberVerified, so both start at
        /// their defaults when loaded.
        /// </summary>
        public bool? PreferredLanguage {  get; set; }
        public bool IsPhoneNumberVerified { get; set; }

        /// <summary>
        /// The mapper hands the same array reference between this and the model in both directions.
        /// </summary>
        public uint[] SelectedConsentDocumentIds { get; set; }

 
    }
}
