namespace Zenlaria.Lms.App.LoanApplication.UI.Resources {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class PreQualSectionStrings {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        internal PreQualSectionStrings()
        {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Zenlaria.Lms.App.LoanApplication.UI.Resources.PreQualSectionStrings", typeof(PreQualSectionStrings).Assembly);
                }
                return resourceMan;
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        public static string BeginVerification
        {
            get
            {
                return ResourceManager.GetString("BeginVerification", resourceCulture);
            }
        }
        public static string BirthDateIsPast
        {
            get
            {
                return ResourceManager.GetString("BirthDateIsPast", resourceCulture);
            }
        }
        public static string BirthDateRequired
        {
            get
            {
                return ResourceManager.GetString("BirthDateRequired", resourceCulture);
            }
        }
        public static string ConfirmIdNumber
        {
            get
            {
                return ResourceManager.GetString("ConfirmIdNumber", resourceCulture);
            }
        }
        public static string EmailInvalid
        {
            get
            {
                return ResourceManager.GetString("EmailInvalid", resourceCulture);
            }
        }
        public static string EmailRequired
        {
            get
            {
                return ResourceManager.GetString("EmailRequired", resourceCulture);
            }
        }
        public static string FirstNameNumbersNotAllowed
        {
            get
            {
                return ResourceManager.GetString("FirstNameNumbersNotAllowed", resourceCulture);
            }
        }
        public static string FirstNameRequired
        {
            get
            {
                return ResourceManager.GetString("FirstNameRequired", resourceCulture);
            }
        }
        public static string IdentificationTypeIdRequired
        {
            get
            {
                return ResourceManager.GetString("IdentificationTypeIdRequired", resourceCulture);
            }
        }
        public static string LastNameNumbersNotAllowed
        {
            get
            {
                return ResourceManager.GetString("LastNameNumbersNotAllowed", resourceCulture);
            }
        }
        public static string LastNameRequired
        {
            get
            {
                return ResourceManager.GetString("LastNameRequired", resourceCulture);
            }
        }
        public static string NumberRequired
        {
            get
            {
                return ResourceManager.GetString("NumberRequired", resourceCulture);
            }
        }
        public static string PartnerCustomerId
        {
            get
            {
                return ResourceManager.GetString("PartnerCustomerId", resourceCulture);
            }
        }
        public static string PartnerCustomerIdNumericOnly
        {
            get
            {
                return ResourceManager.GetString("PartnerCustomerIdNumericOnly", resourceCulture);
            }
        }
        public static string PhoneNumberRequired
        {
            get
            {
                return ResourceManager.GetString("PhoneNumberRequired", resourceCulture);
            }
        }
        public static string PhoneNumberTenDigits
        {
            get
            {
                return ResourceManager.GetString("PhoneNumberTenDigits", resourceCulture);
            }
        }
        public static string PhoneNumberVerify
        {
            get
            {
                return ResourceManager.GetString("PhoneNumberVerify", resourceCulture);
            }
        }
        public static string PhoneTypeRequired
        {
            get
            {
                return ResourceManager.GetString("PhoneTypeRequired", resourceCulture);
            }
        }
        public static string PreQualBirthDate
        {
            get
            {
                return ResourceManager.GetString("PreQualBirthDate", resourceCulture);
            }
        }
        public static string PreQualConfirmIdMatch
        {
            get
            {
                return ResourceManager.GetString("PreQualConfirmIdMatch", resourceCulture);
            }
        }
        public static string PreQualConfirmIdNumber
        {
            get
            {
                return ResourceManager.GetString("PreQualConfirmIdNumber", resourceCulture);
            }
        }
        public static string PreQualEmailAddress
        {
            get
            {
                return ResourceManager.GetString("PreQualEmailAddress", resourceCulture);
            }
        }
        public static string PreQualFirstName
        {
            get
            {
                return ResourceManager.GetString("PreQualFirstName", resourceCulture);
            }
        }
        public static string PreQualIdentificationTypeIdRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualIdentificationTypeIdRequired", resourceCulture);
            }
        }
        public static string PreQualIdNumber
        {
            get
            {
                return ResourceManager.GetString("PreQualIdNumber", resourceCulture);
            }
        }
        public static string PreQualIdType
        {
            get
            {
                return ResourceManager.GetString("PreQualIdType", resourceCulture);
            }
        }
        public static string PreQualLas4SSNMustHave4Digits
        {
            get
            {
                return ResourceManager.GetString("PreQualLas4SSNMustHave4Digits", resourceCulture);
            }
        }
        public static string PreQualLast4SSNOnlyNumbers
        {
            get
            {
                return ResourceManager.GetString("PreQualLast4SSNOnlyNumbers", resourceCulture);
            }
        }
        public static string PreQualLastName
        {
            get
            {
                return ResourceManager.GetString("PreQualLastName", resourceCulture);
            }
        }
        public static string PreQualMiddleName
        {
            get
            {
                return ResourceManager.GetString("PreQualMiddleName", resourceCulture);
            }
        }
        public static string PreQualMiddleNameNumbersNotAllowed
        {
            get
            {
                return ResourceManager.GetString("PreQualMiddleNameNumbersNotAllowed", resourceCulture);
            }
        }
        public static string PreQualMiddleNameRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualMiddleNameRequired", resourceCulture);
            }
        }
        public static string PreQualMonthlyIncome
        {
            get
            {
                return ResourceManager.GetString("PreQualMonthlyIncome", resourceCulture);
            }
        }
        public static string PreQualMonthlyIncomeIsPositive
        {
            get
            {
                return ResourceManager.GetString("PreQualMonthlyIncomeIsPositive", resourceCulture);
            }
        }
        public static string PreQualMonthlyIncomeRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualMonthlyIncomeRequired", resourceCulture);
            }
        }
        public static string PreQualMonthlyIncomeTooHigh
        {
            get
            {
                return ResourceManager.GetString("PreQualMonthlyIncomeTooHigh", resourceCulture);
            }
        }
        public static string PreQualMustHave9Digits
        {
            get
            {
                return ResourceManager.GetString("PreQualMustHave9Digits", resourceCulture);
            }
        }
        public static string PreQualMustMatchLast4OfSsn
        {
            get
            {
                return ResourceManager.GetString("PreQualMustMatchLast4OfSsn", resourceCulture);
            }
        }
        public static string PreQualNetPay
        {
            get
            {
                return ResourceManager.GetString("PreQualNetPay", resourceCulture);
            }
        }
        public static string PreQualNetPayIsPositive
        {
            get
            {
                return ResourceManager.GetString("PreQualNetPayIsPositive", resourceCulture);
            }
        }
        public static string PreQualNetPayRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualNetPayRequired", resourceCulture);
            }
        }
        public static string PreQualNetPayTooHigh
        {
            get
            {
                return ResourceManager.GetString("PreQualNetPayTooHigh", resourceCulture);
            }
        }
        public static string PreQualNumberRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualNumberRequired", resourceCulture);
            }
        }
        public static string PreQualPartnerCustomerId
        {
            get
            {
                return ResourceManager.GetString("PreQualPartnerCustomerId", resourceCulture);
            }
        }
        public static string PreQualPhone
        {
            get
            {
                return ResourceManager.GetString("PreQualPhone", resourceCulture);
            }
        }
        public static string PreQualPhoneType
        {
            get
            {
                return ResourceManager.GetString("PreQualPhoneType", resourceCulture);
            }
        }
        public static string PreQualPurposeOfLoan
        {
            get
            {
                return ResourceManager.GetString("PreQualPurposeOfLoan", resourceCulture);
            }
        }
        public static string PreQualReferralPromoCode
        {
            get
            {
                return ResourceManager.GetString("PreQualReferralPromoCode", resourceCulture);
            }
        }
        public static string PreQualReferralPromoCodeRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualReferralPromoCodeRequired", resourceCulture);
            }
        }
        public static string PreQualRequestedLoanAmount
        {
            get
            {
                return ResourceManager.GetString("PreQualRequestedLoanAmount", resourceCulture);
            }
        }
        public static string PreQualSSN
        {
            get
            {
                return ResourceManager.GetString("PreQualSSN", resourceCulture);
            }
        }
        public static string PreQualSsnLast4
        {
            get
            {
                return ResourceManager.GetString("PreQualSsnLast4", resourceCulture);
            }
        }
        public static string PreQualSsnLast4Required
        {
            get
            {
                return ResourceManager.GetString("PreQualSsnLast4Required", resourceCulture);
            }
        }
        public static string PreQualSSNMustMatch
        {
            get
            {
                return ResourceManager.GetString("PreQualSSNMustMatch", resourceCulture);
            }
        }
        public static string PreQualSSNOnlyNumbers
        {
            get
            {
                return ResourceManager.GetString("PreQualSSNOnlyNumbers", resourceCulture);
            }
        }
        public static string PreQualSSNRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualSSNRequired", resourceCulture);
            }
        }
        public static string PreQualStateInId
        {
            get
            {
                return ResourceManager.GetString("PreQualStateInId", resourceCulture);
            }
        }
        public static string PreQualStateOfResidenceId
        {
            get
            {
                return ResourceManager.GetString("PreQualStateOfResidenceId", resourceCulture);
            }
        }
        public static string PreQualStateRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualStateRequired", resourceCulture);
            }
        }
        public static string PreQualSuffix
        {
            get
            {
                return ResourceManager.GetString("PreQualSuffix", resourceCulture);
            }
        }
        public static string PreQualSuffixRequired
        {
            get
            {
                return ResourceManager.GetString("PreQualSuffixRequired", resourceCulture);
            }
        }
        public static string PurposeOfLoanRequired
        {
            get
            {
                return ResourceManager.GetString("PurposeOfLoanRequired", resourceCulture);
            }
        }
        public static string StateRequired
        {
            get
            {
                return ResourceManager.GetString("StateRequired", resourceCulture);
            }
        }
        public static string SuffixRequired
        {
            get
            {
                return ResourceManager.GetString("SuffixRequired", resourceCulture);
            }
        }
        public static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
    }
}
