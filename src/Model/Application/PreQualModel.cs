/*
 * Pre-qualification answers, reached through ApplicationModel.PreQualification: name, birth date
 * and SSN, income, primary phone and email, an identification document, the requested loan, plus
 * consent selections and a submitted flag.
 */
using System;


namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application
{
    public class PreQualModel : PartialUpdateModel
    {
        public string Title { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Middlename { get; set; }
        public string Suffix { get; set; }
        public DateTime? BirthDate { get; set; }
        public string SSN { get; set; }
        public string SsnLast4 { get; set; }
        /// <summary>
        /// StateResidenceId is text, while the other ids in this model are uint? numbers.
        /// </summary>
        public string StateResidenceId { get; set; }

        public decimal? MonthlyIncomeAmount { get; set; }
        public decimal? NetPayAmount { get; set; }

        public string PrimaryPhoneNumber { get; set; }
        public uint? PrimaryPhoneTypeId { get; set; }
        public string EmailAddress { get; set; }

        public uint? IdentificationTypeId { get; set; }
        public string IdStateAbbreviation { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// ConfirmNumber is a second entry of Number, the identification number, paired with it as
        /// ConfirmSSN is with SSN in GeneralSectionData.
        /// </summary>
        public string ConfirmNumber { get; set; }


        public string PartnerCustomerId { get; set; }

        public decimal? RequiredLoanAmount { get; set; }
        public uint? PurposeOfLoanId { get; set; }
        public string ReferralPromoCode { get; set; }
        public bool? PreferredLanguage { get; set; }

        /// <summary>
        /// A plain bool, so it reads false until set, unlike the nullable answers around it.
        /// </summary>
        public bool HasBeenSubmitted { get; set; }
        public uint[] SelectedConsentDocumentIds { get; set; }

    }
}
