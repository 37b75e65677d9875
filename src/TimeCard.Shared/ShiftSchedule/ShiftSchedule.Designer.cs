namespace Brabenia.TimeCard.ShiftSchedule {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ShiftSchedule {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ShiftSchedule() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.ShiftSchedule.ShiftSchedule", typeof(ShiftSchedule).Assembly);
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
        public static string Absence {
            get {
                return ResourceManager.GetString("Absence", resourceCulture);
            }
        }
        public static string AssignAbsence {
            get {
                return ResourceManager.GetString("AssignAbsence", resourceCulture);
            }
        }
        public static string AssignShiftProfile {
            get {
                return ResourceManager.GetString("AssignShiftProfile", resourceCulture);
            }
        }
        public static string AssignWTProfile {
            get {
                return ResourceManager.GetString("AssignWTProfile", resourceCulture);
            }
        }
        public static string Deselect {
            get {
                return ResourceManager.GetString("Deselect", resourceCulture);
            }
        }
        public static string ErrorDeleteAbsences {
            get {
                return ResourceManager.GetString("ErrorDeleteAbsences", resourceCulture);
            }
        }
        public static string ErrorQueryHolidayBans {
            get {
                return ResourceManager.GetString("ErrorQueryHolidayBans", resourceCulture);
            }
        }
        public static string HolidayBan {
            get {
                return ResourceManager.GetString("HolidayBan", resourceCulture);
            }
        }
        public static string HolidayBanQuestion {
            get {
                return ResourceManager.GetString("HolidayBanQuestion", resourceCulture);
            }
        }
        public static string IsAfterTermination {
            get {
                return ResourceManager.GetString("IsAfterTermination", resourceCulture);
            }
        }
        public static string IsBeforeRecordingBegin {
            get {
                return ResourceManager.GetString("IsBeforeRecordingBegin", resourceCulture);
            }
        }
        public static string IsNotInDepartment {
            get {
                return ResourceManager.GetString("IsNotInDepartment", resourceCulture);
            }
        }
        public static string ShiftScheduleTitle {
            get {
                return ResourceManager.GetString("ShiftScheduleTitle", resourceCulture);
            }
        }
        public static string SickAUAvailable {
            get {
                return ResourceManager.GetString("SickAUAvailable", resourceCulture);
            }
        }
        public static string SickAUNotAvailable {
            get {
                return ResourceManager.GetString("SickAUNotAvailable", resourceCulture);
            }
        }
        public static string SickAUNotRequired {
            get {
                return ResourceManager.GetString("SickAUNotRequired", resourceCulture);
            }
        }
        public static string TakeAllPersonsDays {
            get {
                return ResourceManager.GetString("TakeAllPersonsDays", resourceCulture);
            }
        }
        public static string TakeSelectedPersonsDays {
            get {
                return ResourceManager.GetString("TakeSelectedPersonsDays", resourceCulture);
            }
        }
    }
}
