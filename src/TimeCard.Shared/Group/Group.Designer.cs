namespace Brabenia.TimeCard.Group {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Group {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Group() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.Group.Group", typeof(Group).Assembly);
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

        public static string ActiveDepartmentHint {
            get {
                return ResourceManager.GetString("ActiveDepartmentHint", resourceCulture);
            }
        }

        public static string ActiveGroupHint {
            get {
                return ResourceManager.GetString("ActiveGroupHint", resourceCulture);
            }
        }
        

        public static string CurrentDepartment {
            get {
                return ResourceManager.GetString("CurrentDepartment", resourceCulture);
            }
        }
        

        public static string DepartmentsPageName {
            get {
                return ResourceManager.GetString("DepartmentsPageName", resourceCulture);
            }
        }

        public static string DesignationRequired {
            get {
                return ResourceManager.GetString("DesignationRequired", resourceCulture);
            }
        }
        
        public static string EntireCompany {
            get {
                return ResourceManager.GetString("EntireCompany", resourceCulture);
            }
        }

        public static string FirstDepartmentSupervisorRequired {
            get {
                return ResourceManager.GetString("FirstDepartmentSupervisorRequired", resourceCulture);
            }
        }

        public static string FirstGroupSupervisorRequired {
            get {
                return ResourceManager.GetString("FirstGroupSupervisorRequired", resourceCulture);
            }
        }
        

        public static string InactiveAndTerminatedPersons {
            get {
                return ResourceManager.GetString("InactiveAndTerminatedPersons", resourceCulture);
            }
        }

        public static string InactivePersons {
            get {
                return ResourceManager.GetString("InactivePersons", resourceCulture);
            }
        }
        
        public static string NoDepartment {
            get {
                return ResourceManager.GetString("NoDepartment", resourceCulture);
            }
        }
        

        public static string NoPersons {
            get {
                return ResourceManager.GetString("NoPersons", resourceCulture);
            }
        }
        

        public static string SecondDepartmentSupervisorRequired {
            get {
                return ResourceManager.GetString("SecondDepartmentSupervisorRequired", resourceCulture);
            }
        }

        public static string SecondGroupSupervisorRequired {
            get {
                return ResourceManager.GetString("SecondGroupSupervisorRequired", resourceCulture);
            }
        }
        
        public static string ThirdDepartmentSupervisorRequired {
            get {
                return ResourceManager.GetString("ThirdDepartmentSupervisorRequired", resourceCulture);
            }
        }

        public static string ThirdGroupSupervisorRequired {
            get {
                return ResourceManager.GetString("ThirdGroupSupervisorRequired", resourceCulture);
            }
        }
        
        public static string TrecMustNotBeDeleted {
            get {
                return ResourceManager.GetString("TrecMustNotBeDeleted", resourceCulture);
            }
        }
    }
}
