namespace Brabenia.TimeCard.Persons {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Persons {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Persons() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.Persons.Persons", typeof(Persons).Assembly);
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
        public static string Activate {
            get {
                return ResourceManager.GetString("Activate", resourceCulture);
            }
        }
        public static string ActivateEMail {
            get {
                return ResourceManager.GetString("ActivateEMail", resourceCulture);
            }
        }
        public static string AutoResponderMailRequired {
            get {
                return ResourceManager.GetString("AutoResponderMailRequired", resourceCulture);
            }
        }
        public static string Birthday {
            get {
                return ResourceManager.GetString("Birthday", resourceCulture);
            }
        }
        public static string BirthdayHint {
            get {
                return ResourceManager.GetString("BirthdayHint", resourceCulture);
            }
        }
        public static string Birthname {
            get {
                return ResourceManager.GetString("Birthname", resourceCulture);
            }
        }
        public static string BookingOverview {
            get {
                return ResourceManager.GetString("BookingOverview", resourceCulture);
            }
        }
        public static string CannotCreateUser {
            get {
                return ResourceManager.GetString("CannotCreateUser", resourceCulture);
            }
        }
        public static string ChangePicture {
            get {
                return ResourceManager.GetString("ChangePicture", resourceCulture);
            }
        }
        public static string Created {
            get {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }
        public static string DateOfJoining {
            get {
                return ResourceManager.GetString("DateOfJoining", resourceCulture);
            }
        }
        public static string DateOfSeparation {
            get {
                return ResourceManager.GetString("DateOfSeparation", resourceCulture);
            }
        }
        public static string DefaultMessageProfileRequired {
            get {
                return ResourceManager.GetString("DefaultMessageProfileRequired", resourceCulture);
            }
        }
        public static string DeletedCarryOver {
            get {
                return ResourceManager.GetString("DeletedCarryOver", resourceCulture);
            }
        }
        public static string DeletePicture {
            get {
                return ResourceManager.GetString("DeletePicture", resourceCulture);
            }
        }
        public static string DepartmentGroup {
            get {
                return ResourceManager.GetString("DepartmentGroup", resourceCulture);
            }
        }
        public static string ELOInfo {
            get {
                return ResourceManager.GetString("ELOInfo", resourceCulture);
            }
        }
        public static string ELOInfoDates {
            get {
                return ResourceManager.GetString("ELOInfoDates", resourceCulture);
            }
        }
        public static string ELONewPerson {
            get {
                return ResourceManager.GetString("ELONewPerson", resourceCulture);
            }
        }
        public static string ELOPersonnelFile {
            get {
                return ResourceManager.GetString("ELOPersonnelFile", resourceCulture);
            }
        }
        public static string EMailAddress {
            get {
                return ResourceManager.GetString("EMailAddress", resourceCulture);
            }
        }
        public static string EntryDateRequired {
            get {
                return ResourceManager.GetString("EntryDateRequired", resourceCulture);
            }
        }
        public static string ErrorDepartmentNotActive {
            get {
                return ResourceManager.GetString("ErrorDepartmentNotActive", resourceCulture);
            }
        }
        public static string ErrorDepartmentNotExisting {
            get {
                return ResourceManager.GetString("ErrorDepartmentNotExisting", resourceCulture);
            }
        }
        public static string ExchMailRequired {
            get {
                return ResourceManager.GetString("ExchMailRequired", resourceCulture);
            }
        }
        public static string Firstname {
            get {
                return ResourceManager.GetString("Firstname", resourceCulture);
            }
        }
        public static string FirstnameRequired {
            get {
                return ResourceManager.GetString("FirstnameRequired", resourceCulture);
            }
        }
        public static string FirstSupervisorRequired {
            get {
                return ResourceManager.GetString("FirstSupervisorRequired", resourceCulture);
            }
        }
        public static string from {
            get {
                return ResourceManager.GetString("from", resourceCulture);
            }
        }
        public static string Gender {
            get {
                return ResourceManager.GetString("Gender", resourceCulture);
            }
        }
        public static string GenderDivers {
            get {
                return ResourceManager.GetString("GenderDivers", resourceCulture);
            }
        }
        public static string GenderFemale {
            get {
                return ResourceManager.GetString("GenderFemale", resourceCulture);
            }
        }
        public static string GenderMale {
            get {
                return ResourceManager.GetString("GenderMale", resourceCulture);
            }
        }
        public static string GenderUnknown {
            get {
                return ResourceManager.GetString("GenderUnknown", resourceCulture);
            }
        }
        public static string GroupSupervisorHint {
            get {
                return ResourceManager.GetString("GroupSupervisorHint", resourceCulture);
            }
        }
        public static string GroupTRProfile {
            get {
                return ResourceManager.GetString("GroupTRProfile", resourceCulture);
            }
        }
        public static string HistoryTRProfile {
            get {
                return ResourceManager.GetString("HistoryTRProfile", resourceCulture);
            }
        }
        public static string IDNumber {
            get {
                return ResourceManager.GetString("IDNumber", resourceCulture);
            }
        }
        public static string InvalidBirthday {
            get {
                return ResourceManager.GetString("InvalidBirthday", resourceCulture);
            }
        }
        public static string InvalidDateOfEntry {
            get {
                return ResourceManager.GetString("InvalidDateOfEntry", resourceCulture);
            }
        }
        public static string InvalidDepartmentChangeDate {
            get {
                return ResourceManager.GetString("InvalidDepartmentChangeDate", resourceCulture);
            }
        }
        public static string InvalidGroupChangeDate {
            get {
                return ResourceManager.GetString("InvalidGroupChangeDate", resourceCulture);
            }
        }
        public static string InvalidRegion {
            get {
                return ResourceManager.GetString("InvalidRegion", resourceCulture);
            }
        }
        public static string LastChanged {
            get {
                return ResourceManager.GetString("LastChanged", resourceCulture);
            }
        }
        public static string MailAddressInvalid {
            get {
                return ResourceManager.GetString("MailAddressInvalid", resourceCulture);
            }
        }
        public static string ManagePersonsTitleLong {
            get {
                return ResourceManager.GetString("ManagePersonsTitleLong", resourceCulture);
            }
        }
        public static string MasterData {
            get {
                return ResourceManager.GetString("MasterData", resourceCulture);
            }
        }
        public static string NewPerson {
            get {
                return ResourceManager.GetString("NewPerson", resourceCulture);
            }
        }
        public static string NoHistoryAvailable {
            get {
                return ResourceManager.GetString("NoHistoryAvailable", resourceCulture);
            }
        }
        public static string Password1Required {
            get {
                return ResourceManager.GetString("Password1Required", resourceCulture);
            }
        }
        public static string Password2Required {
            get {
                return ResourceManager.GetString("Password2Required", resourceCulture);
            }
        }
        public static string PersonalTRProfile {
            get {
                return ResourceManager.GetString("PersonalTRProfile", resourceCulture);
            }
        }
        public static string PersonnelNumber {
            get {
                return ResourceManager.GetString("PersonnelNumber", resourceCulture);
            }
        }
        public static string PersonnelNumberAssigned {
            get {
                return ResourceManager.GetString("PersonnelNumberAssigned", resourceCulture);
            }
        }
        public static string PersonnelNumberFree {
            get {
                return ResourceManager.GetString("PersonnelNumberFree", resourceCulture);
            }
        }
        public static string PersonnelNumberNotNumeric {
            get {
                return ResourceManager.GetString("PersonnelNumberNotNumeric", resourceCulture);
            }
        }
        public static string Region {
            get {
                return ResourceManager.GetString("Region", resourceCulture);
            }
        }
        public static string RegionalSettings {
            get {
                return ResourceManager.GetString("RegionalSettings", resourceCulture);
            }
        }
        public static string RegionLanguage {
            get {
                return ResourceManager.GetString("RegionLanguage", resourceCulture);
            }
        }
        public static string RetiredPerson {
            get {
                return ResourceManager.GetString("RetiredPerson", resourceCulture);
            }
        }
        public static string SecondSupervisorRequired {
            get {
                return ResourceManager.GetString("SecondSupervisorRequired", resourceCulture);
            }
        }
        public static string StartDateRequired {
            get {
                return ResourceManager.GetString("StartDateRequired", resourceCulture);
            }
        }
        public static string StartOfRecording {
            get {
                return ResourceManager.GetString("StartOfRecording", resourceCulture);
            }
        }
        public static string Surname {
            get {
                return ResourceManager.GetString("Surname", resourceCulture);
            }
        }
        public static string SurnameRequired {
            get {
                return ResourceManager.GetString("SurnameRequired", resourceCulture);
            }
        }
        public static string ThirdSupervisorRequired {
            get {
                return ResourceManager.GetString("ThirdSupervisorRequired", resourceCulture);
            }
        }
        public static string to {
            get {
                return ResourceManager.GetString("to", resourceCulture);
            }
        }
        public static string TRecProfileRequired {
            get {
                return ResourceManager.GetString("TRecProfileRequired", resourceCulture);
            }
        }
        public static string UserAlredayInDatabase {
            get {
                return ResourceManager.GetString("UserAlredayInDatabase", resourceCulture);
            }
        }
        public static string Usernameforbidden {
            get {
                return ResourceManager.GetString("Usernameforbidden", resourceCulture);
            }
        }
        public static string UsernameRequired {
            get {
                return ResourceManager.GetString("UsernameRequired", resourceCulture);
            }
        }
        public static string UsernameSelectionRequired {
            get {
                return ResourceManager.GetString("UsernameSelectionRequired", resourceCulture);
            }
        }
        public static string UserProfileRequired {
            get {
                return ResourceManager.GetString("UserProfileRequired", resourceCulture);
            }
        }
    }
}
