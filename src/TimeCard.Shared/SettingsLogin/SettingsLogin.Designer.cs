namespace Brabenia.TimeCard.SettingsLogin {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SettingsLogin {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SettingsLogin() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.SettingsLogin.SettingsLogin", typeof(SettingsLogin).Assembly);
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
        public static string AppID {
            get {
                return ResourceManager.GetString("AppID", resourceCulture);
            }
        }
        public static string AppIDInfo {
            get {
                return ResourceManager.GetString("AppIDInfo", resourceCulture);
            }
        }
        public static string AppIDInfoBottom {
            get {
                return ResourceManager.GetString("AppIDInfoBottom", resourceCulture);
            }
        }
        public static string AppSecret {
            get {
                return ResourceManager.GetString("AppSecret", resourceCulture);
            }
        }
        public static string AppSecretInfo {
            get {
                return ResourceManager.GetString("AppSecretInfo", resourceCulture);
            }
        }
        public static string AppSecretInfoBottom {
            get {
                return ResourceManager.GetString("AppSecretInfoBottom", resourceCulture);
            }
        }
        public static string EntraIDLogin {
            get {
                return ResourceManager.GetString("EntraIDLogin", resourceCulture);
            }
        }
        public static string EntraIDLogin_active {
            get {
                return ResourceManager.GetString("EntraIDLogin active", resourceCulture);
            }
        }
        public static string EntraIDPort {
            get {
                return ResourceManager.GetString("EntraIDPort", resourceCulture);
            }
        }
        public static string EntraIDPortInfo {
            get {
                return ResourceManager.GetString("EntraIDPortInfo", resourceCulture);
            }
        }
        public static string EntraIDTest {
            get {
                return ResourceManager.GetString("EntraIDTest", resourceCulture);
            }
        }
        public static string InfoReturnURL {
            get {
                return ResourceManager.GetString("InfoReturnURL", resourceCulture);
            }
        }
        public static string LDAPAuthentication {
            get {
                return ResourceManager.GetString("LDAPAuthentication", resourceCulture);
            }
        }
        public static string LDAPConnection {
            get {
                return ResourceManager.GetString("LDAPConnection", resourceCulture);
            }
        }
        public static string LDAPConnectionInfo {
            get {
                return ResourceManager.GetString("LDAPConnectionInfo", resourceCulture);
            }
        }
        public static string LDAPLogin {
            get {
                return ResourceManager.GetString("LDAPLogin", resourceCulture);
            }
        }
        public static string LDAPLoginActive {
            get {
                return ResourceManager.GetString("LDAPLoginActive", resourceCulture);
            }
        }
        public static string LDAPTest {
            get {
                return ResourceManager.GetString("LDAPTest", resourceCulture);
            }
        }
        public static string LDAPUser {
            get {
                return ResourceManager.GetString("LDAPUser", resourceCulture);
            }
        }
        public static string LDAPUserPassword {
            get {
                return ResourceManager.GetString("LDAPUserPassword", resourceCulture);
            }
        }
        public static string LoginMode {
            get {
                return ResourceManager.GetString("LoginMode", resourceCulture);
            }
        }
        public static string LoginModeError {
            get {
                return ResourceManager.GetString("LoginModeError", resourceCulture);
            }
        }
        public static string LoginModeInfo {
            get {
                return ResourceManager.GetString("LoginModeInfo", resourceCulture);
            }
        }
        public static string LoginSettings {
            get {
                return ResourceManager.GetString("LoginSettings", resourceCulture);
            }
        }
        public static string LoginSettingsHeader {
            get {
                return ResourceManager.GetString("LoginSettingsHeader", resourceCulture);
            }
        }
        public static string LoginWinAuth {
            get {
                return ResourceManager.GetString("LoginWinAuth", resourceCulture);
            }
        }
        public static string LoginWinAuthActive {
            get {
                return ResourceManager.GetString("LoginWinAuthActive", resourceCulture);
            }
        }
        public static string PortWinAuth {
            get {
                return ResourceManager.GetString("PortWinAuth", resourceCulture);
            }
        }
        public static string PortWinAuthInfo {
            get {
                return ResourceManager.GetString("PortWinAuthInfo", resourceCulture);
            }
        }
        public static string StrongPassword {
            get {
                return ResourceManager.GetString("StrongPassword", resourceCulture);
            }
        }
        public static string StrongPasswordInfo {
            get {
                return ResourceManager.GetString("StrongPasswordInfo", resourceCulture);
            }
        }
        public static string TenantID {
            get {
                return ResourceManager.GetString("TenantID", resourceCulture);
            }
        }
        public static string TenantIDInfo {
            get {
                return ResourceManager.GetString("TenantIDInfo", resourceCulture);
            }
        }
        public static string TenantIDInfoBottom {
            get {
                return ResourceManager.GetString("TenantIDInfoBottom", resourceCulture);
            }
        }
        public static string TimeCardLogin {
            get {
                return ResourceManager.GetString("TimeCardLogin", resourceCulture);
            }
        }
        public static string TimeCardLogin2 {
            get {
                return ResourceManager.GetString("TimeCardLogin2", resourceCulture);
            }
        }
    }
}
