/*
 * Turns a version-two application back into version-one ApplicationModel objects: one for the
 * primary applicant and, when co-borrowers exist, a separate one for the first co-borrower. Both
 * go through ConvertApplications, which rebuilds _appModel from a single ApplicantModelV2 by
 * calling the section methods in a fixed order. Most values are assigned as references, so lists
 * and sub-models are shared with the source.
 */
using System.Collections.Generic;
using System.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
namespace ConvertApp
{
    public class AppModel2_to_AppModel1
    {
        ApplicationModel? _appModel;
        ApplicationModel? _coBorrower;

        public ApplicationModel? ConvertedApplicationV1Model{
            get{
                return _appModel;
            }
        }
        public ApplicationModel? CoBorrower{
            get{
                return _coBorrower;
            }
        }

        /// <summary>
        /// The ApplicationModel created here is replaced inside ConvertApplications. The
        /// co-borrower is converted by a nested instance through the applicant overload, and only
        /// its ConvertedApplicationV1Model is kept; co-borrowers after index 0 are ignored.
        /// </summary>
        public AppModel2_to_AppModel1(ApplicationModelV2 applicationV2){
            _appModel = new ApplicationModel();

            ConvertApplications(applicationV2.PrimaryApplicant);

            if(applicationV2.CoBorrowers.Count > 0){
                _coBorrower =  new AppModel2_to_AppModel1(applicationV2.CoBorrowers[0]).ConvertedApplicationV1Model;
            }
            
        }
        /// <summary>
        /// On this path _coBorrower is never set, so CoBorrower returns null.
        /// </summary>
        public AppModel2_to_AppModel1(ApplicantModelV2 applicantV2){
            ConvertApplications(applicantV2);
        }
        private void ConvertApplications(ApplicantModelV2 applicantV2){

            _appModel = new ApplicationModel();


            PreQualification(applicantV2);

            // Applicant creates _appModel.Applicant, so it has to run before Address,
            // PhoneNumbers, Identification and the Card, DocumentResponses and Misc assignments,
            // which all write into that object.
            Applicant(applicantV2);

            Address(applicantV2);

            PhoneNumbers(applicantV2);

            Employment(applicantV2);

            Identification(applicantV2);
            
            Income(applicantV2);

            Vehicles(applicantV2);
            LoanApplicationLink(applicantV2);

            _appModel.Bank = applicantV2.Bank;

            _appModel.Applicant.Card = applicantV2.Card;

            _appModel.Applicant.DocumentResponses = applicantV2.DocumentResponses;
            _appModel.Applicant.ApplicationConsentDocs = new List<ApplicationConsentDocumentActionsResponseModel>();
            _appModel.Applicant.ApplicationConsentDocs = applicantV2.ApplicationConsentDocs;
            _appModel.Applicant.Misc = applicantV2.Misc;
            // This repeats the assignment Applicant already made from the same source, so the
            // value does not change.
            _appModel.PersonalProperty = applicantV2.PersonalProperty;
           
        }
        private void Applicant(ApplicantModelV2 v2_Applicant){
            _appModel.Applicant = new ApplicantModel();
            _appModel.Applicant.LocalId = v2_Applicant.LocalId;
            _appModel.Applicant.CustomerId = v2_Applicant.CustomerId;
            _appModel.Applicant.EmailAddress = v2_Applicant.EmailAddress;
            _appModel.Applicant.SSN = v2_Applicant.SSN;
            _appModel.Applicant.FirstName = v2_Applicant.FirstName;
            _appModel.Applicant.LastName = v2_Applicant.LastName;
            _appModel.Applicant.MiddleName = v2_Applicant.MiddleName;
            _appModel.Applicant.Suffix = v2_Applicant.Suffix;
            _appModel.Applicant.BirthDate = v2_Applicant.BirthDate;
            _appModel.Applicant.HeardAboutId = v2_Applicant.HeardAboutId;
            _appModel.Applicant.IsMilitary = v2_Applicant.IsMilitary;
            _appModel.Applicant.SupplementalInformation =  v2_Applicant.SupplementalInformation;
            _appModel.LoanRequestInformation = v2_Applicant.LoanRequestInformation;
            _appModel.PersonalProperty = v2_Applicant.PersonalProperty;
            

        }
        private void Address(ApplicantModelV2 v2_Applicant){
            // A null value passes through the cast. A non-null object that is not a
            // List<AddressModel> makes the cast throw InvalidCastException, and the same applies
            // to the phone-number cast below.
            _appModel.Applicant.Addresses = (List<AddressModel>?) v2_Applicant.Addresses;
        }
        private void PhoneNumbers(ApplicantModelV2 v2_Applicant){
            _appModel.Applicant.PhoneNumbers = (List<PhoneNumberModel>?) v2_Applicant.PhoneNumbers;
        }
        private void Employment(ApplicantModelV2 v2_Applicant){
            _appModel.Employment = v2_Applicant.Employment;
        }
        private void Identification(ApplicantModelV2 v2_Applicant){

            _appModel.Applicant.Identification = v2_Applicant.Identification;
        }
        private void Income(ApplicantModelV2 v2_Applicant){

            _appModel.Income = v2_Applicant.Income;
        }
        private void PreQualification(ApplicantModelV2 v2_Applicant){
            _appModel.PreQualification = v2_Applicant.PreQualification;
        }
        private void Vehicles(ApplicantModelV2 v2_Applicant){

            _appModel.VehicleProperties = v2_Applicant.VehicleProperties;
            // VehicleProperty gets the first vehicle, or null when the list is empty or null. For
            // example, a list of two vehicles yields the first of them.
            _appModel.VehicleProperty = v2_Applicant.VehicleProperties?.FirstOrDefault();
        }
        private void LoanApplicationLink(ApplicantModelV2 v2_Applicant){

            _appModel.LoanApplicationLink = v2_Applicant.LoanApplicationLink;
             
        }
    }
}
