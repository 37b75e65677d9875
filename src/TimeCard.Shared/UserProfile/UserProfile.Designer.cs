namespace Brabenia.TimeCard.UserProfile {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UserProfile {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UserProfile() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.UserProfile.UserProfile", typeof(UserProfile).Assembly);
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
        
        public static string Degraded {
            get {
                return ResourceManager.GetString("Degraded", resourceCulture);
            }
        }
        
        public static string DegradeHeader {
            get {
                return ResourceManager.GetString("DegradeHeader", resourceCulture);
            }
        }
        
        public static string DegradeTitle {
            get {
                return ResourceManager.GetString("DegradeTitle", resourceCulture);
            }
        }
        
        public static string ElevateHeader {
            get {
                return ResourceManager.GetString("ElevateHeader", resourceCulture);
            }
        }
        
        public static string ElevateHint {
            get {
                return ResourceManager.GetString("ElevateHint", resourceCulture);
            }
        }
        
        public static string ElevateTitle {
            get {
                return ResourceManager.GetString("ElevateTitle", resourceCulture);
            }
        }
        
        public static string ElevateWait {
            get {
                return ResourceManager.GetString("ElevateWait", resourceCulture);
            }
        }
        
        public static string EnterTOTP {
            get {
                return ResourceManager.GetString("EnterTOTP", resourceCulture);
            }
        }
        
        public static string ErrorValidateTOTP {
            get {
                return ResourceManager.GetString("ErrorValidateTOTP", resourceCulture);
            }
        }
        
        public static string Homepage {
            get {
                return ResourceManager.GetString("Homepage", resourceCulture);
            }
        }
        
        public static string NoElevatedUserProfile {
            get {
                return ResourceManager.GetString("NoElevatedUserProfile", resourceCulture);
            }
        }
        
        public static string NoTOTP {
            get {
                return ResourceManager.GetString("NoTOTP", resourceCulture);
            }
        }
        
        public static string TokenInvalid {
            get {
                return ResourceManager.GetString("TokenInvalid", resourceCulture);
            }
        }
        
        public static string TokenValid {
            get {
                return ResourceManager.GetString("TokenValid", resourceCulture);
            }
        }
        
        public static string TokenWait {
            get {
                return ResourceManager.GetString("TokenWait", resourceCulture);
            }
        }
    }
}
