/*
 * Gathers everything about one applicant into one object graph of plain auto-properties: identity,
 * contact lists, and the nested bank, income, employment, card, consent, loan request,
 * prequalification and vehicle models. Nothing here records which members were assigned, so a null
 * means either not supplied or cleared. ApplicantModelV2 carries the same data through setters
 * that call SetHasProperty.
 */
using Flurl;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application
{
    [ExcludeFromCodeCoverage]
    public class ApplicantModel
    {
        public string LocalId { get; set; }
        public uint? CustomerId { get; set; }
        public string EmailAddress { get; set; }
        public string SSN { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Suffix { get; set; }
        public DateTime? BirthDate { get; set; }
        public List<AddressModel> Addresses { get; set; }
        public List<PhoneNumberModel> PhoneNumbers { get; set; }
        public bool? IsMilitary { get; set; }
        public uint? HeardAboutId { get; set; }

        public BankModel Bank { get; set; }
        public IdentificationCardModel Identification { get; set; }
        public IncomeModel Income { get; set; }
        public EmploymentModel Employment { get; set; }
        public CardModel Card { get; set; }
        public DocumentResponsesModel DocumentResponses { get; set; }
        public List<ApplicationConsentDocumentActionsResponseModel> ApplicationConsentDocs { get; set; }
        public ApplicationMiscModel Misc { get; set; }
        public SupplementalInformationModel SupplementalInformation { get; set; }
        public LoanRequestModel LoanRequestInformation { get; set; }

        public PreQualModel PreQualification { get; set; }
        public VehiclePropertyModel VehicleProperty { get; set; }
        /// <summary>
        /// Both a single VehicleProperty and a VehicleProperties list exist, and nothing in this
        /// class keeps them consistent with each other.
        /// </summary>
        public List<VehiclePropertyModel> VehicleProperties { get; set; }

        public LoanApplicationLinkModel LoanApplicationLink { get; set; }
    }
}
