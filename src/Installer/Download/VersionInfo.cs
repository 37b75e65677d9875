namespace Brabenia.TimeCard.Installer.Download
{
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("VersionInfo", Namespace="", IsNullable=false)]
    public partial class VersionInfo {
        
        private TimeCard infoField;
        /// <remarks/>
        public TimeCard Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        public partial class TimeCard {
            
            private TimeCardUpdate updateField;
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        public partial class TimeCardUpdate {
            
            private byte numberField;
            
            private string versionField;
            
            private System.DateTime releaseDateField;
            
            private string informClientField;
            
            private TimeCardUpdateReleasenotes releasenotesField;
            
            /// <remarks/>
            public byte Number {
                get {
                    return this.numberField;
                }
                set {
                    this.numberField = value;
                }
            }
            
            /// <remarks/>
            public string Version {
                get {
                    return this.versionField;
                }
                set {
                    this.versionField = value;
                }
            }
            
            /// <remarks/>
            public System.DateTime ReleaseDate {
                get {
                    return this.releaseDateField;
                }
                set {
                    this.releaseDateField = value;
                }
            }
            
            /// <remarks/>
            public string InformClient {
                get {
                    return this.informClientField;
                }
                set {
                    this.informClientField = value;
                }
            }
            
            /// <remarks/>
            public TimeCardUpdateReleasenotes Releasenotes {
                get {
                    return this.releasenotesField;
                }
                set {
                    this.releasenotesField = value;
                }
            }
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        public partial class TimeCardUpdateReleasenotes {
            
            private string changeField;
            
            private string fixField;
            
            private string knownErrorField;
            
            private string breakingChangesField;
            
            private string updatedField;
            
            private string deletedField;
            
            /// <remarks/>
            public string Change {
                get {
                    return this.changeField;
                }
                set {
                    this.changeField = value;
                }
            }
            
            /// <remarks/>
            public string Fix {
                get {
                    return this.fixField;
                }
                set {
                    this.fixField = value;
                }
            }
            
            /// <remarks/>
            public string KnownError {
                get {
                    return this.knownErrorField;
                }
                set {
                    this.knownErrorField = value;
                }
            }
            
            /// <remarks/>
            public string BreakingChanges {
                get {
                    return this.breakingChangesField;
                }
                set {
                    this.breakingChangesField = value;
                }
            }
            
            /// <remarks/>
            public string Updated {
                get {
                    return this.updatedField;
                }
                set {
                    this.updatedField = value;
                }
            }
            
            /// <remarks/>
            public string Deleted {
                get {
                    return this.deletedField;
                }
                set {
                    this.deletedField = value;
                }
            }
        }
    }
}
