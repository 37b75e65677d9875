using System;

namespace Brabenia.TimeCard.General {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class General {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal General() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.General.General", typeof(General).Assembly);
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

        public static string AbsenceApproved {
            get {
                return ResourceManager.GetString("AbsenceApproved", resourceCulture);
            }
        }
        

        public static string AbsenceBooking {
            get {
                return ResourceManager.GetString("AbsenceBooking", resourceCulture);
            }
        }
        

        public static string AbsenceRequest {
            get {
                return ResourceManager.GetString("AbsenceRequest", resourceCulture);
            }
        }

        public static string AbsenceRequested {
            get {
                return ResourceManager.GetString("AbsenceRequested", resourceCulture);
            }
        }
        

        public static string AccessControl {
            get {
                return ResourceManager.GetString("AccessControl", resourceCulture);
            }
        }

        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        

        public static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        

        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        

        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string AU {
            get {
                return ResourceManager.GetString("AU", resourceCulture);
            }
        }

        public static string AutoBreak {
            get {
                return ResourceManager.GetString("AutoBreak", resourceCulture);
            }
        }

        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        

        public static string Break {
            get {
                return ResourceManager.GetString("Break", resourceCulture);
            }
        }
        

        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        

        public static string Changed {
            get {
                return ResourceManager.GetString("Changed", resourceCulture);
            }
        }
        

        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        

        public static string Column {
            get {
                return ResourceManager.GetString("Column", resourceCulture);
            }
        }
        
        public static string Coming {
            get {
                return ResourceManager.GetString("Coming", resourceCulture);
            }
        }
        
        public static string ComingWithComment {
            get {
                return ResourceManager.GetString("ComingWithComment", resourceCulture);
            }
        }

        public static string ComingWithReason {
            get {
                return ResourceManager.GetString("ComingWithReason", resourceCulture);
            }
        }

        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        

        public static string CommentReason {
            get {
                return ResourceManager.GetString("CommentReason", resourceCulture);
            }
        }
        

        public static string Created {
            get {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }

        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        

        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        

        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }

        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        

        public static string Deleted {
            get {
                return ResourceManager.GetString("Deleted", resourceCulture);
            }
        }
        
        public static string Department {
            get {
                return ResourceManager.GetString("Department", resourceCulture);
            }
        }

        public static string Departments {
            get {
                return ResourceManager.GetString("Departments", resourceCulture);
            }
        }

        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        public static string DiscardChanges {
            get {
                return ResourceManager.GetString("DiscardChanges", resourceCulture);
            }
        }
        

        public static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        public static string Employee {
            get {
                return ResourceManager.GetString("Employee", resourceCulture);
            }
        }
        

        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ExtendedFunctions {
            get {
                return ResourceManager.GetString("ExtendedFunctions", resourceCulture);
            }
        }
        
        public static string Extras {
            get {
                return ResourceManager.GetString("Extras", resourceCulture);
            }
        }

        public static string Forename {
            get {
                return ResourceManager.GetString("Forename", resourceCulture);
            }
        }
        

        public static string FormHasErrors {
            get {
                return ResourceManager.GetString("FormHasErrors", resourceCulture);
            }
        }

        public static string GeneralPages {
            get {
                return ResourceManager.GetString("GeneralPages", resourceCulture);
            }
        }

        public static string Going {
            get {
                return ResourceManager.GetString("Going", resourceCulture);
            }
        }

        public static string GoingWithComment {
            get {
                return ResourceManager.GetString("GoingWithComment", resourceCulture);
            }
        }

        public static string GoingWithReason {
            get {
                return ResourceManager.GetString("GoingWithReason", resourceCulture);
            }
        }

        public static string Groups {
            get {
                return ResourceManager.GetString("Groups", resourceCulture);
            }
        }

        public static string History {
            get {
                return ResourceManager.GetString("History", resourceCulture);
            }
        }
        

        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        

        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        public static string Interruption {
            get {
                return ResourceManager.GetString("Interruption", resourceCulture);
            }
        }
        

        public static string JavascriptError {
            get {
                return ResourceManager.GetString("JavascriptError", resourceCulture);
            }
        }
        
        public static string LicenceSBETR {
            get {
                return ResourceManager.GetString("LicenceSBETR", resourceCulture);
            }
        }
        

        public static string LicenseDeveloper {
            get {
                return ResourceManager.GetString("LicenseDeveloper", resourceCulture);
            }
        }
        

        public static string LicenseNFR {
            get {
                return ResourceManager.GetString("LicenseNFR", resourceCulture);
            }
        }
        

        public static string LicenseTrial {
            get {
                return ResourceManager.GetString("LicenseTrial", resourceCulture);
            }
        }
        

        public static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }

        public static string LoginNotValid {
            get {
                return ResourceManager.GetString("LoginNotValid", resourceCulture);
            }
        }

        public static string LohnUndGehalt {
            get {
                return ResourceManager.GetString("LohnUndGehalt", resourceCulture);
            }
        }
        

        public static string MonthEndClosing {
            get {
                return ResourceManager.GetString("MonthEndClosing", resourceCulture);
            }
        }

        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        public static string NameRequired {
            get {
                return ResourceManager.GetString("NameRequired", resourceCulture);
            }
        }

        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }

        public static string no {
            get {
                return ResourceManager.GetString("no", resourceCulture);
            }
        }

        public static string NoDataChanged {
            get {
                return ResourceManager.GetString("NoDataChanged", resourceCulture);
            }
        }

        public static string NoShort {
            get {
                return ResourceManager.GetString("NoShort", resourceCulture);
            }
        }
        

        public static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }

        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        

        public static string Period {
            get {
                return ResourceManager.GetString("Period", resourceCulture);
            }
        }
        
        public static string Person {
            get {
                return ResourceManager.GetString("Person", resourceCulture);
            }
        }

        public static string PersonalNoShort {
            get {
                return ResourceManager.GetString("PersonalNoShort", resourceCulture);
            }
        }
        

        public static string PopUpBlocked {
            get {
                return ResourceManager.GetString("PopUpBlocked", resourceCulture);
            }
        }

        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }

        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }

        public static string ProjectBegin {
            get {
                return ResourceManager.GetString("ProjectBegin", resourceCulture);
            }
        }

        public static string ProjectEnd {
            get {
                return ResourceManager.GetString("ProjectEnd", resourceCulture);
            }
        }
        

        public static string ProjectEndWithComment {
            get {
                return ResourceManager.GetString("ProjectEndWithComment", resourceCulture);
            }
        }

        public static string Projects {
            get {
                return ResourceManager.GetString("Projects", resourceCulture);
            }
        }

        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }

        public static string Reports {
            get {
                return ResourceManager.GetString("Reports", resourceCulture);
            }
        }

        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }

        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        public static string ShortBreak {
            get {
                return ResourceManager.GetString("ShortBreak", resourceCulture);
            }
        }

        public static string Stack {
            get {
                return ResourceManager.GetString("Stack", resourceCulture);
            }
        }

        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        

        public static string Submit {
            get {
                return ResourceManager.GetString("Submit", resourceCulture);
            }
        }
        

        public static string Surname {
            get {
                return ResourceManager.GetString("Surname", resourceCulture);
            }
        }
        

        public static string SysGoing {
            get {
                return ResourceManager.GetString("SysGoing", resourceCulture);
            }
        }

        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Timerecording {
            get {
                return ResourceManager.GetString("Timerecording", resourceCulture);
            }
        }
        
        public static string Timestamp {
            get {
                return ResourceManager.GetString("Timestamp", resourceCulture);
            }
        }
        

        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        public static string Token {
            get {
                return ResourceManager.GetString("Token", resourceCulture);
            }
        }
        

        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        

        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        public static string UnsavedData {
            get {
                return ResourceManager.GetString("UnsavedData", resourceCulture);
            }
        }
        

        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        

        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string WorkOperation {
            get {
                return ResourceManager.GetString("WorkOperation", resourceCulture);
            }
        }
        

        public static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
    }
}
