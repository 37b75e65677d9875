// The eAU 1.0 reply details of the insurer (marks, hospital stay, kind of certificate), in the layout of xsd.exe's output beside it; written from the request generator
// and the reply reader (EAURequestGenV1, EAUResponseReaderV1), the schema files themselves are not in the repository.
namespace eAU_1_0 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public enum Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUKennzeichen_aktuelle_Arbeitsunfaehigkeit {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Item4,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public enum Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUArbeitsunfall {
        
        /// <remarks/>
        J,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public enum Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUD_Arzt_zugewiesen {
        
        /// <remarks/>
        J,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public enum Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUSonstiger_Unfall_Unfallfolgen {
        
        /// <remarks/>
        J,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public partial class Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUStationaerer_Aufenthalt {
        
        private System.DateTime aufnahmetagField;
        
        private System.DateTime voraussichtliche_Dauer_der_KH_BehandlungField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Aufnahmetag {
            get {
                return this.aufnahmetagField;
            }
            set {
                this.aufnahmetagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Voraussichtliche_Dauer_der_KH_Behandlung {
            get {
                return this.voraussichtliche_Dauer_der_KH_BehandlungField;
            }
            set {
                this.voraussichtliche_Dauer_der_KH_BehandlungField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public partial class Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsart {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Erstbescheinigung", typeof(Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsartErstbescheinigung))]
        [System.Xml.Serialization.XmlElementAttribute("Folgebescheinigung", typeof(Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsartFolgebescheinigung))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public enum Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsartErstbescheinigung {
        
        /// <remarks/>
        J,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public enum Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsartFolgebescheinigung {
        
        /// <remarks/>
        J,
    }
}
