// The eAU 2.0 reply envelope (SV header SVTOAG, Vorlaufsatz, body), in the layout of xsd.exe's output beside it; written from the request generator,
// the reply reader and the test console (EAURequestGenV2, EAUResponseReaderV2, TestkonsoleController), the schema files
// themselves are not in the repository.
namespace eAU_2_0 {
    using System.Xml.Serialization;
    
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.4084.0.
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0", IsNullable=false)]
    public partial class SVTOAG {
        
        private SVTOAGSendungsHeaderSVTOAG sendungsHeaderSVTOAGField;
        
        private SVTOAGSendungs_Body sendungs_BodyField;
        
        private string versionsnummerField;
        
        public SVTOAGSendungsHeaderSVTOAG SendungsHeaderSVTOAG {
            get {
                return this.sendungsHeaderSVTOAGField;
            }
            set {
                this.sendungsHeaderSVTOAGField = value;
            }
        }
        
        public SVTOAGSendungs_Body Sendungs_Body {
            get {
                return this.sendungs_BodyField;
            }
            set {
                this.sendungs_BodyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string Versionsnummer {
            get {
                return this.versionsnummerField;
            }
            set {
                this.versionsnummerField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")]
    public partial class SVTOAGSendungsHeaderSVTOAG {
        
        private SVTOAGSendungsHeaderSVTOAGVorlaufsatz vorlaufsatzField;
        
        private string versionsnummerField;
        
        public SVTOAGSendungsHeaderSVTOAGVorlaufsatz Vorlaufsatz {
            get {
                return this.vorlaufsatzField;
            }
            set {
                this.vorlaufsatzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string Versionsnummer {
            get {
                return this.versionsnummerField;
            }
            set {
                this.versionsnummerField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")]
    public partial class SVTOAGSendungsHeaderSVTOAGVorlaufsatz {
        
        private SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal verfahrensmerkmalField;
        
        private string absendernummerField;
        
        private string empfaengernummerField;
        
        private System.DateTime datum_ErstellungField;
        
        private string dateifolgenummerField;
        
        public SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal Verfahrensmerkmal {
            get {
                return this.verfahrensmerkmalField;
            }
            set {
                this.verfahrensmerkmalField = value;
            }
        }
        
        public string Absendernummer {
            get {
                return this.absendernummerField;
            }
            set {
                this.absendernummerField = value;
            }
        }
        
        public string Empfaengernummer {
            get {
                return this.empfaengernummerField;
            }
            set {
                this.empfaengernummerField = value;
            }
        }
        
        public System.DateTime Datum_Erstellung {
            get {
                return this.datum_ErstellungField;
            }
            set {
                this.datum_ErstellungField = value;
            }
        }
        
        public string Dateifolgenummer {
            get {
                return this.dateifolgenummerField;
            }
            set {
                this.dateifolgenummerField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")]
    public enum SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal {
        
        /// <remarks/>
        EAR,
        
        /// <remarks/>
        EAA,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")]
    public partial class SVTOAGSendungs_Body {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Verarbeitungsergebnis", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnis))]
        [System.Xml.Serialization.XmlElementAttribute("Verfahren", typeof(SVTOAGSendungs_BodyVerfahren))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
}
