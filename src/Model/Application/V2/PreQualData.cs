using System;
using Zenlaria.Lms.Api.Enumeration;


namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2
{
    /// <summary>
    /// Applicant details for the pre-qualification step. Every value-type property is nullable, so
    /// a field left unset stays null instead of reading as zero or false.
    /// </summary>
    public class PreQualData : PartialUpdateData
    {
        public string Title { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Suffix { get; set; }
        public DateTime? BirthDate { get; set; }
        public string SSN { get; set; }
        public string SsnLast4 { get; set; }
        public string StateResidenceId { get; set; }

        /// <summary>
        /// Amounts are decimal, so currency values keep exact cents without binary rounding.
        /// </summary>
        public decimal? MonthlyIncomeAmount { get; set; }
        public decimal? NetPayAmount { get; set; }

        public string PrimaryPhoneNumber { get; set; }
        public uint? PrimaryPhoneTypeId { get; set; }
        public string EmailAddress { get; set; }

        public uint? IdentificationTypeId { get; set; }
        public string IdStateAbbreviation { get; set; }
        public string Number { get; set; }
        public string ConfirmNumber { get; set; }


        public uint? PartnerCustomerId { get; set; }

        public decimal? RequiredLoanAmount { get; set; }
        public uint? PurposeOfLoanId { get; set; }
        public string ReferralPromoCode { get; set; }
        public bool? PreferredLanguage { get; set; }

    }

    /// <summary>
    /// Follow-up applicant details. As in PreQualData, every property is nullable, so null means no
    /// value was given.
    /// </summary>
    public class SupplementalInformationData : PartialUpdateData
    {
        public string LocalId { get; set; }
        public uint? MaritalStatusId { get; set; }
        public uint? NumberOfDependents { get; set; }
        public uint? ModeOfTransportationId { get; set; }
        public uint? TimeInTheCountryId { get; set; }
        public bool? PaydayInLastSixMonths { get; set; }

        public decimal? TotalMonthlyExpensesExcludingRentAndMortgage { get; set; }
    }
}
