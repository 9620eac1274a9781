/*
 * Holds the same applicant data as ApplicantModel, but in partial-update form. Each property has a
 * backing field and a setter that stores the value and then calls SetHasProperty, inherited from
 * PartialUpdateModel, with the property's own name. Reading goes straight to the field, so only
 * assignments made through the setters reach SetHasProperty. Compared with ApplicantModel,
 * Addresses and PhoneNumbers are typed IList, a PersonalProperty takes the place of the single
 * VehicleProperty, and only the VehicleProperties list remains for vehicles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application
{
    /// <summary>
    /// The attribute makes coverage tools leave this class out of their totals.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ApplicantModelV2 : PartialUpdateModel
    {
        private string _localId;
        private uint? _customerId;
        private string _emailAddress;
        private string _ssn;
        private string _firstName;
        private string _lastName;
        private string _middleName;
        private string _suffix;
        private DateTime? _birthDate;
        private IList<AddressModel> _addresses;
        private IList<PhoneNumberModel> _phoneNumbers;
        /// <summary>
        /// Nullable&lt;bool&gt; is the same type as the bool? exposed by IsMilitary.
        /// </summary>
        private Nullable<bool> _isMilitary;
        private uint? _heardAboutId;
        private BankModel _bank;
        public IdentificationCardModel _identification;
        private IncomeModel _income;
        private EmploymentModel _employment;
        public CardModel _card;
        private DocumentResponsesModel _documentResponses;
        private List<ApplicationConsentDocumentActionsResponseModel> _applicationConsentDocs;
        public ApplicationMiscModel _misc;
        private SupplementalInformationModel _supplementalInformation;
        private LoanRequestModel _loanRequestInformation;
        private  PersonalPropertyModel _personalPropertyModel;
        private PreQualModel _preQualModel;
        private List<VehiclePropertyModel> _vehicleProperties;
        private LoanApplicationLinkModel _loanApplicationLink;

        public string LocalId
        {
            get => _localId;
            set
            {
                // The value is stored before SetHasProperty runs, so anything that reads the
                // property during that call already sees the new value.
                _localId = value;
                // Because nameof supplies the name, renaming the property through refactoring
                // keeps the string passed to SetHasProperty in step with it.
                this.SetHasProperty(nameof(LocalId));
            }
        }
        public uint? CustomerId
        {
            get => _customerId;
            set
            {
                _customerId = value;
                // Assigning null still makes the SetHasProperty call, so an explicit null is
                // handled the same way here as a real id, while a property never assigned gets no
                // call at all.
                this.SetHasProperty(nameof(CustomerId));
            }
        }
        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                _emailAddress = value;
                this.SetHasProperty(nameof(EmailAddress));
            }
        }
        public string SSN
        {
            get => _ssn;
            set
            {
                _ssn = value;
                // The string is stored exactly as given, with no trimming, formatting or
                // validation in this setter.
                this.SetHasProperty(nameof(SSN));
            }
        }
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                this.SetHasProperty(nameof(FirstName));
            }
        }
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                this.SetHasProperty(nameof(LastName));
            }
        }
        public string MiddleName
        {
            get => _middleName;
            set
            {
                _middleName = value;
                this.SetHasProperty(nameof(MiddleName));
            }
        }
        public string Suffix
        {
            get => _suffix;
            set
            {
                _suffix = value;
                this.SetHasProperty(nameof(Suffix));
            }
        }
        public DateTime? BirthDate
        {
            get => _birthDate;
            set
            {
                _birthDate = value;
                this.SetHasProperty(nameof(BirthDate));
            }
        }
        public IList<AddressModel> Addresses
        {
            get => _addresses;
            set
            {
                // Only replacing the whole list calls SetHasProperty. Adding to or removing from
                // the list already held goes through IList methods and never passes through this
                // setter.
                _addresses = value;
                this.SetHasProperty(nameof(Addresses));
            }
        }
        public IList<PhoneNumberModel> PhoneNumbers
        {
            get => _phoneNumbers;
            set
            {
                _phoneNumbers = value;
                this.SetHasProperty(nameof(PhoneNumbers));
            }
        }
        public bool? IsMilitary
        {
            get => _isMilitary;
            set
            {
                // IsMilitary has three readable states, true, false and null, and assigning null
                // reaches SetHasProperty like any other value.
                _isMilitary = value;
                this.SetHasProperty(nameof(IsMilitary));
            }
        }
        public uint? HeardAboutId
        {
            get => _heardAboutId;
            set
            {
                _heardAboutId = value;
                this.SetHasProperty(nameof(HeardAboutId));
            }
        }
        public BankModel Bank
        {
            get => _bank;
            set
            {
                _bank = value;
                // Replacing the whole BankModel calls SetHasProperty here, but changing a member
                // of the BankModel already held does not pass through this setter.
                this.SetHasProperty(nameof(Bank));
            }
        }
        public IdentificationCardModel Identification
        {
            get => _identification;
            set
            {
                _identification = value;
                this.SetHasProperty(nameof(Identification));
            }
        }
        public IncomeModel Income
        {
            get => _income;
            set
            {
                _income = value;
                this.SetHasProperty(nameof(Income));
            }
        }
        public EmploymentModel Employment
        {
            get => _employment;
            set
            {
                _employment = value;
                this.SetHasProperty(nameof(Employment));
            }
        }
        public CardModel Card
        {
            get => _card;
            set
            {
                _card = value;
                this.SetHasProperty(nameof(Card));
            }
        }
        public DocumentResponsesModel DocumentResponses
        {
            get => _documentResponses;
            set
            {
                _documentResponses = value;
                this.SetHasProperty(nameof(DocumentResponses));
            }
        }
        public List<ApplicationConsentDocumentActionsResponseModel> ApplicationConsentDocs
        {
            get => _applicationConsentDocs;
            set
            {
                _applicationConsentDocs = value;
                // The items are ApplicationConsentDocumentActionsResponseModel instances,
                // themselves PartialUpdateModel subclasses, so each item's own setters call
                // SetHasProperty on that item in addition to this call on the applicant.
                this.SetHasProperty(nameof(ApplicationConsentDocs));
            }
        }
        public ApplicationMiscModel Misc
        {
            get => _misc;
            set
            {
                _misc = value;
                this.SetHasProperty(nameof(Misc));
            }
        }
        public  SupplementalInformationModel SupplementalInformation
        {
            get => _supplementalInformation;
            set
            {
                _supplementalInformation = value;
                this.SetHasProperty(nameof(SupplementalInformation));
            }
        }
        public LoanRequestModel LoanRequestInformation
        {
            get => _loanRequestInformation;
            set
            {
                _loanRequestInformation = value;
                this.SetHasProperty(nameof(LoanRequestInformation));
            }
        }
        /// <summary>
        /// The name recorded is PersonalProperty, the public property, not the name of the backing
        /// field _personalPropertyModel.
        /// </summary>
        public  PersonalPropertyModel PersonalProperty 
        { 
            get => _personalPropertyModel;
            set
            {
                _personalPropertyModel = value;
                this.SetHasProperty(nameof(PersonalProperty));
            }
        }
        public PreQualModel PreQualification
        {
            get => _preQualModel;
            set
            {
                _preQualModel = value;
                // The name recorded is PreQualification, matching the property rather than the
                // _preQualModel field.
                this.SetHasProperty(nameof(PreQualification));
            }
        }
        public List<VehiclePropertyModel> VehicleProperties
        {
            get => _vehicleProperties;
            set
            {
                _vehicleProperties = value;
                // VehicleProperties and ApplicationConsentDocs are concrete List, while Addresses
                // and PhoneNumbers are IList. Only the first two therefore accept List-specific
                // calls without a cast.
                this.SetHasProperty(nameof(VehicleProperties));
            }
        }
        public LoanApplicationLinkModel LoanApplicationLink
        {
            get => _loanApplicationLink;
            set
            {
                _loanApplicationLink = value;
                // As with every setter in this class, each assignment calls SetHasProperty,
                // including one that repeats the current value.
                this.SetHasProperty(nameof(LoanApplicationLink));
            }
        }

    }
}
