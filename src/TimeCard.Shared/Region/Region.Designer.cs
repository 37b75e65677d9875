namespace Brabenia.TimeCard.Region {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Region {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Region() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.Region.Region", typeof(Region).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string AddNewRegion {
            get {
                return ResourceManager.GetString("AddNewRegion", resourceCulture);
            }
        }
        public static string DateFormat {
            get {
                return ResourceManager.GetString("DateFormat", resourceCulture);
            }
        }
        public static string ErrorDeletingRegion {
            get {
                return ResourceManager.GetString("ErrorDeletingRegion", resourceCulture);
            }
        }
        public static string ErrorGettingRegion {
            get {
                return ResourceManager.GetString("ErrorGettingRegion", resourceCulture);
            }
        }
        public static string ErrorUpdatingRegion {
            get {
                return ResourceManager.GetString("ErrorUpdatingRegion", resourceCulture);
            }
        }
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        public static string LanguageEnglish {
            get {
                return ResourceManager.GetString("LanguageEnglish", resourceCulture);
            }
        }
        public static string LanguageGerman {
            get {
                return ResourceManager.GetString("LanguageGerman", resourceCulture);
            }
        }
        public static string ManageRegionalSettings {
            get {
                return ResourceManager.GetString("ManageRegionalSettings", resourceCulture);
            }
        }
        public static string NewRegion {
            get {
                return ResourceManager.GetString("NewRegion", resourceCulture);
            }
        }
        public static string RegionAdded {
            get {
                return ResourceManager.GetString("RegionAdded", resourceCulture);
            }
        }
        public static string RegionDeleted {
            get {
                return ResourceManager.GetString("RegionDeleted", resourceCulture);
            }
        }
        public static string RegionDeleteError {
            get {
                return ResourceManager.GetString("RegionDeleteError", resourceCulture);
            }
        }
        public static string RegionDescriptionTooLong {
            get {
                return ResourceManager.GetString("RegionDescriptionTooLong", resourceCulture);
            }
        }
        public static string RegionHeader {
            get {
                return ResourceManager.GetString("RegionHeader", resourceCulture);
            }
        }
        public static string RegionInactive {
            get {
                return ResourceManager.GetString("RegionInactive", resourceCulture);
            }
        }
        public static string RegionIsUsed {
            get {
                return ResourceManager.GetString("RegionIsUsed", resourceCulture);
            }
        }
        public static string RegionNameMissing {
            get {
                return ResourceManager.GetString("RegionNameMissing", resourceCulture);
            }
        }
        public static string RegionNameTooLong {
            get {
                return ResourceManager.GetString("RegionNameTooLong", resourceCulture);
            }
        }
        public static string RegionNotExists {
            get {
                return ResourceManager.GetString("RegionNotExists", resourceCulture);
            }
        }
        public static string RegionUpdated {
            get {
                return ResourceManager.GetString("RegionUpdated", resourceCulture);
            }
        }
        public static string RegionUpdateError {
            get {
                return ResourceManager.GetString("RegionUpdateError", resourceCulture);
            }
        }
        public static string RegionUsed {
            get {
                return ResourceManager.GetString("RegionUsed", resourceCulture);
            }
        }
        public static string StartOfWeek {
            get {
                return ResourceManager.GetString("StartOfWeek", resourceCulture);
            }
        }
        public static string StateActive {
            get {
                return ResourceManager.GetString("StateActive", resourceCulture);
            }
        }
        public static string StateInactive {
            get {
                return ResourceManager.GetString("StateInactive", resourceCulture);
            }
        }
        public static string WeekdayMonday {
            get {
                return ResourceManager.GetString("WeekdayMonday", resourceCulture);
            }
        }
    }
}
