namespace Zenlaria.Lms.App.LoanApplication.UI.Resources {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class SupplementalSectionStrings {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        internal SupplementalSectionStrings()
        {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Zenlaria.Lms.App.LoanApplication.UI.Resources.SupplementalSectionStrings", typeof(SupplementalSectionStrings).Assembly);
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
        public static string ConsentsRequired
        {
            get
            {
                return ResourceManager.GetString("ConsentsRequired", resourceCulture);
            }
        }
        public static string MaritalStatus
        {
            get
            {
                return ResourceManager.GetString("MaritalStatus", resourceCulture);
            }
        }
        public static string MaritalStatus_Married
        {
            get
            {
                return ResourceManager.GetString("MaritalStatus_Married", resourceCulture);
            }
        }
        public static string MaritalStatus_RegisteredDomesticPartner
        {
            get
            {
                return ResourceManager.GetString("MaritalStatus_RegisteredDomesticPartner", resourceCulture);
            }
        }
        public static string MaritalStatus_Separated
        {
            get
            {
                return ResourceManager.GetString("MaritalStatus_Separated", resourceCulture);
            }
        }
        public static string MaritalStatus_Unmarried
        {
            get
            {
                return ResourceManager.GetString("MaritalStatus_Unmarried", resourceCulture);
            }
        }
        public static string MaritalStatusRequired
        {
            get
            {
                return ResourceManager.GetString("MaritalStatusRequired", resourceCulture);
            }
        }
        public static string ModeOfTransportation
        {
            get
            {
                return ResourceManager.GetString("ModeOfTransportation", resourceCulture);
            }
        }
        public static string ModeOfTransportationRequired
        {
            get
            {
                return ResourceManager.GetString("ModeOfTransportationRequired", resourceCulture);
            }
        }
        public static string No
        {
            get
            {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        public static string NumOfDependents
        {
            get
            {
                return ResourceManager.GetString("NumOfDependents", resourceCulture);
            }
        }
        public static string NumOfDependentsRequired
        {
            get
            {
                return ResourceManager.GetString("NumOfDependentsRequired", resourceCulture);
            }
        }
        public static string PaydayInLastSixMonths
        {
            get
            {
                return ResourceManager.GetString("PaydayInLastSixMonths", resourceCulture);
            }
        }
        public static string PaydayInLastSixMonthsRequired
        {
            get
            {
                return ResourceManager.GetString("PaydayInLastSixMonthsRequired", resourceCulture);
            }
        }
        public static string TimeInTheUs
        {
            get
            {
                return ResourceManager.GetString("TimeInTheUs", resourceCulture);
            }
        }
        public static string TimeInTheUsRequired
        {
            get
            {
                return ResourceManager.GetString("TimeInTheUsRequired", resourceCulture);
            }
        }
        public static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        public static string TotalMonthlyExpensesExcludingRentAndMortgage
        {
            get
            {
                return ResourceManager.GetString("TotalMonthlyExpensesExcludingRentAndMortgage", resourceCulture);
            }
        }
        public static string TotalMonthlyExpensesExcludingRentAndMortgageGreaterThanZero
        {
            get
            {
                return ResourceManager.GetString("TotalMonthlyExpensesExcludingRentAndMortgageGreaterThanZero", resourceCulture);
            }
        }
        public static string TotalMonthlyExpensesExcludingRentAndMortgageRequired
        {
            get
            {
                return ResourceManager.GetString("TotalMonthlyExpensesExcludingRentAndMortgageRequired", resourceCulture);
            }
        }
        public static string Yes
        {
            get
            {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
