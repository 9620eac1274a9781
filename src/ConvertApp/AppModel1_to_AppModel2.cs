/*
 * Builds a version-two application model out of a version-one ApplicationModel, for either the
 * primary applicant or the first co-borrower, depending on the constructor flag. The constructor
 * creates the target model and then runs one section method after another. Each method reads
 * _mod_v1 and writes into _mod_v2, and the isCoborrower argument picks between the primary slot
 * and CoBorrowers[0]. On the co-borrower path, GeneralInformation must run first because it adds
 * the entry that every later step indexes. Callers read the result through
 * ConvertedApplicationModelV2 or ConvertedApplicant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
namespace ConvertApp
{
    public class AppModel1_to_AppModel2
    {
        ApplicationModel? _mod_v1;
        ApplicationModelV2? _mod_v2;
        /// <summary>
        /// Points at whichever applicant the constructor filled: the primary applicant, or
        /// CoBorrowers[0] on the co-borrower path. It stays null when a co-borrower conversion
        /// finds no co-borrowers.
        /// </summary>
        ApplicantModelV2? _mod_v2_Applicant;


        public ApplicationModelV2? ConvertedApplicationModelV2{
            get{
                return _mod_v2;
            }
        }
        public ApplicantModelV2? ConvertedApplicant{
            get{
                return _mod_v2_Applicant;
            }
        }
        /// <summary>
        /// One instance converts one person. Converting both the primary applicant and a
        /// co-borrower takes two instances, one with isCoborrower false and one with it true.
        /// PrimaryApplicant is created in both modes, so in co-borrower mode it remains an empty
        /// ApplicantModelV2.
        /// </summary>
        public AppModel1_to_AppModel2(ApplicationModel appModel1, bool isCoborrower = false){
            _mod_v1 = appModel1;
            _mod_v2 = new ApplicationModelV2();
            _mod_v2.PrimaryApplicant = new ApplicantModelV2();
            
            
            // Order matters here. GeneralInformation first copies the applicant-level
            // SupplementalInformation, and the later SupplementalInformation call replaces it with
            // the top-level _mod_v1.SupplementalInformation, so the top-level value is the one
            // kept.
            if(!isCoborrower){
                //pre-qualification
                PreQualification();

                //general information
                GeneralInformation(isCoborrower);

                //identification
                Identification(isCoborrower);

                //income
                Income(isCoborrower);

                //employment
                Employment(isCoborrower);

                
                //supplemental
                SupplementalInformation(isCoborrower);

                //loanrequest
                LoanRequestInformation(isCoborrower);
                

                //Vehicles
                VehicleProperties(isCoborrower);

                //loan application link
                LoanApplicationLink(isCoborrower);

                
                

                _mod_v2_Applicant = _mod_v2.PrimaryApplicant;
            }
            else{
                // With a null or empty Coborrowers list nothing is built. CoBorrowers keeps
                // whatever the model defaults to, and _mod_v2_Applicant stays null. Only
                // Coborrowers[0] is ever read, so any further co-borrowers are dropped.
                if((appModel1.Coborrowers != null && appModel1.Coborrowers.Count() > 0) && isCoborrower){
                    // A fresh list means the Add inside GeneralInformation puts the co-borrower at
                    // index 0, and every later call relies on that index. VehicleProperties is not
                    // called on this path, so the co-borrower gets no vehicle list from this
                    // conversion.
                    _mod_v2.CoBorrowers = new List<ApplicantModelV2>();
                    //general information
                    GeneralInformation(isCoborrower);

                    //identification
                    Identification(isCoborrower);

                    //income
                    Income(isCoborrower);

                    //employment
                    Employment(isCoborrower);

                    //supplemental
                    SupplementalInformation(isCoborrower);

                    //loanrequest
                    LoanRequestInformation(isCoborrower);

                    //loan application link
                    LoanApplicationLink(isCoborrower);

                    _mod_v2_Applicant = _mod_v2.CoBorrowers[0];
                }
            }

            
        }
        /// <summary>
        /// A null source list becomes an empty list, so the v2 vehicle list is never null. A
        /// non-null source list is assigned as the same instance, so changes to it show in both
        /// models.
        /// </summary>
        private void VehicleProperties(bool isCoborrower=false){
            
            if(isCoborrower){
                _mod_v2.CoBorrowers[0].VehicleProperties = new List<VehiclePropertyModel>();
                var coBorrowerVps = _mod_v1.Coborrowers[0].VehicleProperties ?? new List<VehiclePropertyModel>();
                _mod_v2.CoBorrowers[0].VehicleProperties = coBorrowerVps;
                return;
            }
            var vps = _mod_v1.VehicleProperties ?? new List<VehiclePropertyModel>();
            _mod_v2.PrimaryApplicant.VehicleProperties = vps;
        }
        private void GeneralInformation(bool isCoborrower = false){
            
            if(isCoborrower){
                // The co-borrower is built as a new ApplicantModelV2 with its own LocalId rule. A
                // null or empty source LocalId is replaced by a newly generated GUID string, and
                // any other value is copied as is.
                ApplicantModelV2 coBorrower = new ApplicantModelV2(){
                    IsMilitary = _mod_v1.Coborrowers[0].IsMilitary, 
                    HeardAboutId = _mod_v1.Coborrowers[0].HeardAboutId, 
                    LocalId = (string.IsNullOrEmpty(_mod_v1.Coborrowers[0].LocalId) ? Guid.NewGuid().ToString():_mod_v1.Coborrowers[0].LocalId), 
                    EmailAddress = _mod_v1.Coborrowers[0].EmailAddress, 
                    SSN = _mod_v1.Coborrowers[0].SSN, 
                    FirstName = _mod_v1.Coborrowers[0].FirstName, 
                    LastName = _mod_v1.Coborrowers[0].LastName, 
                    MiddleName = _mod_v1.Coborrowers[0].MiddleName, 
                    Suffix = _mod_v1.Coborrowers[0].Suffix, 
                    BirthDate = _mod_v1.Coborrowers[0].BirthDate, 
                    PhoneNumbers = _mod_v1.Coborrowers[0].PhoneNumbers, 
                    Addresses = _mod_v1.Coborrowers[0].Addresses,
                    SupplementalInformation = _mod_v1.Coborrowers[0].SupplementalInformation,
                    LoanRequestInformation = _mod_v1.Coborrowers[0].LoanRequestInformation,
                    Card = _mod_v1.Coborrowers[0].Card,
                    Bank = _mod_v1.Coborrowers[0].Bank,
                    DocumentResponses = _mod_v1.Coborrowers[0].DocumentResponses,
                    ApplicationConsentDocs = _mod_v1.Coborrowers[0].ApplicationConsentDocs,
                    Misc = _mod_v1.Coborrowers[0].Misc
                };
                _mod_v2.CoBorrowers.Add(coBorrower);

                return;
            }
            _mod_v2.PrimaryApplicant.IsMilitary = _mod_v1.Applicant.IsMilitary; 
            _mod_v2.PrimaryApplicant.HeardAboutId = _mod_v1.Applicant.HeardAboutId; 
            // Unlike the co-borrower branch, a null or empty primary LocalId becomes an empty
            // string rather than a generated GUID.
            _mod_v2.PrimaryApplicant.LocalId = (string.IsNullOrEmpty(_mod_v1.Applicant.LocalId) ? "" : _mod_v1.Applicant.LocalId);
            _mod_v2.PrimaryApplicant.EmailAddress = _mod_v1.Applicant.EmailAddress ; 
            _mod_v2.PrimaryApplicant.SSN = _mod_v1.Applicant.SSN; 
            _mod_v2.PrimaryApplicant.FirstName = _mod_v1.Applicant.FirstName; 
            _mod_v2.PrimaryApplicant.LastName = _mod_v1.Applicant.LastName ; 
            _mod_v2.PrimaryApplicant.MiddleName = _mod_v1.Applicant.MiddleName; 
            _mod_v2.PrimaryApplicant.Suffix = _mod_v1.Applicant.Suffix; 
            _mod_v2.PrimaryApplicant.BirthDate = _mod_v1.Applicant.BirthDate; 
            _mod_v2.PrimaryApplicant.Addresses = _mod_v1.Applicant.Addresses; 
            _mod_v2.PrimaryApplicant.PhoneNumbers = _mod_v1.Applicant.PhoneNumbers;
            _mod_v2.PrimaryApplicant.SupplementalInformation = _mod_v1.Applicant.SupplementalInformation;
            // LoanRequestInformation and Bank come from the top-level v1 model, not from v1's
            // Applicant.
            _mod_v2.PrimaryApplicant.LoanRequestInformation = _mod_v1.LoanRequestInformation;
            _mod_v2.PrimaryApplicant.Card = _mod_v1.Applicant.Card;
            _mod_v2.PrimaryApplicant.Bank = _mod_v1.Bank;
            _mod_v2.PrimaryApplicant.DocumentResponses = _mod_v1.Applicant.DocumentResponses;
            _mod_v2.PrimaryApplicant.ApplicationConsentDocs = new List<ApplicationConsentDocumentActionsResponseModel>();
            _mod_v2.PrimaryApplicant.ApplicationConsentDocs = _mod_v1.Applicant.ApplicationConsentDocs;
            _mod_v2.PrimaryApplicant.Misc = _mod_v1.Applicant.Misc;
            // PersonalProperty is copied only for the primary applicant; the co-borrower branch
            // never sets it.
            _mod_v2.PrimaryApplicant.PersonalProperty = _mod_v1.PersonalProperty;

        }
        private void Employment(bool isCoborrower = false){
            //employment
            if(isCoborrower){

                // The new EmploymentModel is replaced at once by the v1 reference, so the final
                // value is whatever v1 holds, null included.
                _mod_v2.CoBorrowers[0].Employment = new EmploymentModel();
                _mod_v2.CoBorrowers[0].Employment = _mod_v1.Coborrowers[0].Employment;
                
                return;
            }
            _mod_v2.PrimaryApplicant.Employment = _mod_v1.Employment;
            
        }
        private void Identification(bool isCoborrower = false){
            if(isCoborrower){
                // Identification is copied field by field into a new object, so the v2 card is a
                // separate instance from the v1 card. A null source Identification throws
                // NullReferenceException when the first field is read.
                _mod_v2.CoBorrowers[0].Identification = new IdentificationCardModel(){
                    LocalId = _mod_v1.Coborrowers[0].Identification.LocalId,
                    IdentificationTypeId = _mod_v1.Coborrowers[0].Identification.IdentificationTypeId, 
                    Issuer = _mod_v1.Coborrowers[0].Identification.Issuer , 
                    ExpirationDate = _mod_v1.Coborrowers[0].Identification.ExpirationDate, 
                    IssueDate = _mod_v1.Coborrowers[0].Identification.IssueDate, 
                    IssuerStateAbbreviation = _mod_v1.Coborrowers[0].Identification.IssuerStateAbbreviation, 
                    Number = _mod_v1.Coborrowers[0].Identification.Number
                };
                return;
            }
            // The primary branch also builds a new card and copies it field by field, so its rule
            // is the same as the co-borrower branch.
            _mod_v2.PrimaryApplicant.Identification = new IdentificationCardModel();
            _mod_v2.PrimaryApplicant.Identification.LocalId = _mod_v1.Applicant.Identification.LocalId;
            _mod_v2.PrimaryApplicant.Identification.IdentificationTypeId = _mod_v1.Applicant.Identification.IdentificationTypeId;
            _mod_v2.PrimaryApplicant.Identification.Issuer = _mod_v1.Applicant.Identification.Issuer;
            _mod_v2.PrimaryApplicant.Identification.ExpirationDate = _mod_v1.Applicant.Identification.ExpirationDate;
            _mod_v2.PrimaryApplicant.Identification.IssueDate = _mod_v1.Applicant.Identification.IssueDate;
            _mod_v2.PrimaryApplicant.Identification.IssuerStateAbbreviation = _mod_v1.Applicant.Identification.IssuerStateAbbreviation;
            _mod_v2.PrimaryApplicant.Identification.Number = _mod_v1.Applicant.Identification.Number;
        }
        private void Income(bool isCoborrower = false){
            if(isCoborrower){
                _mod_v2.CoBorrowers[0].Income = new IncomeModel();
                _mod_v2.CoBorrowers[0].Income = _mod_v1.Coborrowers[0].Income;
                return;
            }
            _mod_v2.PrimaryApplicant.Income = _mod_v1.Income;
        }
        
        /// <summary>
        /// For the primary applicant this overwrites the applicant-level value that
        /// GeneralInformation set earlier. For example, if v1's Applicant and top-level
        /// SupplementalInformation differ, v2 ends up holding the top-level one.
        /// </summary>
        private void SupplementalInformation(bool isCoborrower = false){
            if(isCoborrower){
                _mod_v2.CoBorrowers[0].SupplementalInformation = new SupplementalInformationModel();
                _mod_v2.CoBorrowers[0].SupplementalInformation = _mod_v1.Coborrowers[0].SupplementalInformation;
                return;
            }
            _mod_v2.PrimaryApplicant.SupplementalInformation = _mod_v1.SupplementalInformation;
        }
        private void LoanRequestInformation(bool isCoborrower = false){
            //loanrequest
            if(isCoborrower){
                _mod_v2.CoBorrowers[0].LoanRequestInformation = new LoanRequestModel();
                _mod_v2.CoBorrowers[0].LoanRequestInformation = _mod_v1.Coborrowers[0].LoanRequestInformation;
                return;
            }
            _mod_v2.PrimaryApplicant.LoanRequestInformation = _mod_v1.LoanRequestInformation;
        }
        /// <summary>
        /// Only the primary path calls this, so a converted co-borrower carries no
        /// pre-qualification.
        /// </summary>
        private void PreQualification(){
            _mod_v2.PrimaryApplicant.PreQualification = _mod_v1.PreQualification;
        }
        /// <summary>
        /// Like the other section methods, the co-borrower branch ends with the v1 reference, and
        /// any null is passed through unchanged.
        /// </summary>
        private void LoanApplicationLink(bool isCoborrower = false){
            if(isCoborrower){
                _mod_v2.CoBorrowers[0].LoanApplicationLink = new LoanApplicationLinkModel();
                _mod_v2.CoBorrowers[0].LoanApplicationLink = _mod_v1.Coborrowers[0].LoanApplicationLink;
                return;
            }
            _mod_v2.PrimaryApplicant.LoanApplicationLink = _mod_v1.LoanApplicationLink;
        }
    }
}
