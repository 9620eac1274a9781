namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application
{
    /// <summary>
    /// Follow-up applicant details. As in PreQualModel, every property is nullable, so null means no
    /// value was given.
    /// </summary>
    public class SupplementalInformationModel : PartialUpdateModel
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
