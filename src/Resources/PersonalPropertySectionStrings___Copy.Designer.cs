namespace Zenlaria.Lms.App.LoanApplication.UI.Resources {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class PersonalPropertySectionStrings___Copy {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        internal PersonalPropertySectionStrings___Copy()
        {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Zenlaria.Lms.App.LoanApplication.UI.Resources.PersonalPropertySectionStrings - Copy", typeof(PersonalPropertySectionStrings___Copy).Assembly);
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
        public static string AddressOneRequired
        {
            get
            {
                return ResourceManager.GetString("AddressOneRequired", resourceCulture);
            }
        }
        public static string AddressTwoRequired
        {
            get
            {
                return ResourceManager.GetString("AddressTwoRequired", resourceCulture);
            }
        }
        public static string CityRequired
        {
            get
            {
                return ResourceManager.GetString("CityRequired", resourceCulture);
            }
        }
        public static string Condition
        {
            get
            {
                return ResourceManager.GetString("Condition", resourceCulture);
            }
        }
        public static string CountyRequired
        {
            get
            {
                return ResourceManager.GetString("CountyRequired", resourceCulture);
            }
        }
        public static string EstimatedValueRequired
        {
            get
            {
                return ResourceManager.GetString("EstimatedValueRequired", resourceCulture);
            }
        }
        public static string MakeRequired
        {
            get
            {
                return ResourceManager.GetString("MakeRequired", resourceCulture);
            }
        }
        public static string ModelRequired
        {
            get
            {
                return ResourceManager.GetString("ModelRequired", resourceCulture);
            }
        }
        public static string PersonalPropertyAddressOne
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyAddressOne", resourceCulture);
            }
        }
        public static string PersonalPropertyAddressTwo
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyAddressTwo", resourceCulture);
            }
        }
        public static string PersonalPropertyCity
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyCity", resourceCulture);
            }
        }
        public static string PersonalPropertyConditionRequired
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyConditionRequired", resourceCulture);
            }
        }
        public static string PersonalPropertyCounty
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyCounty", resourceCulture);
            }
        }
        public static string PersonalPropertyEstimatedValue
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyEstimatedValue", resourceCulture);
            }
        }
        public static string PersonalPropertyMake
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyMake", resourceCulture);
            }
        }
        public static string PersonalPropertyModel
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyModel", resourceCulture);
            }
        }
        public static string PersonalPropertySerialNum
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertySerialNum", resourceCulture);
            }
        }
        public static string PersonalPropertyState
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyState", resourceCulture);
            }
        }
        public static string PersonalPropertyZip
        {
            get
            {
                return ResourceManager.GetString("PersonalPropertyZip", resourceCulture);
            }
        }
        public static string SerialNumberRequired
        {
            get
            {
                return ResourceManager.GetString("SerialNumberRequired", resourceCulture);
            }
        }
        public static string StateRequired
        {
            get
            {
                return ResourceManager.GetString("StateRequired", resourceCulture);
            }
        }
        public static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        public static string ZipRequired
        {
            get
            {
                return ResourceManager.GetString("ZipRequired", resourceCulture);
            }
        }
    }
}
