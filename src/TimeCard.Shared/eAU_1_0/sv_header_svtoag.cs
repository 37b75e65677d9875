// The eAU 1.0 reply envelope (SV header SVTOAG: processing result of the data acceptance office, replies of the insurers), in the layout of xsd.exe's output beside it; written from the request generator
// and the reply reader (EAURequestGenV1, EAUResponseReaderV1), the schema files themselves are not in the repository.
namespace eAU_1_0 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0", IsNullable=false)]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public enum SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal {
        
        /// <remarks/>
        EAR,
        
        /// <remarks/>
        EAA,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnis {
        
        private string response_IDField;
        
        private object itemField;
        
        private string versionsnummerField;
        
        public string Response_ID {
            get {
                return this.response_IDField;
            }
            set {
                this.response_IDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Fehlermeldungen", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen))]
        [System.Xml.Serialization.XmlElementAttribute("Weiterleitungsbestaetigung", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Dateifehler", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler))]
        [System.Xml.Serialization.XmlElementAttribute("Datensatzabweisung", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung))]
        [System.Xml.Serialization.XmlElementAttribute("Parser_Fehler", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler))]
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler {
        
        private string dateifolgenummer_OriginalField;
        
        private SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehlerFehlercode fehlercodeField;
        
        public string Dateifolgenummer_Original {
            get {
                return this.dateifolgenummer_OriginalField;
            }
            set {
                this.dateifolgenummer_OriginalField = value;
            }
        }
        
        public SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehlerFehlercode Fehlercode {
            get {
                return this.fehlercodeField;
            }
            set {
                this.fehlercodeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehlerFehlercode {
        
        private string fehlernummerField;
        
        private string fehlertextField;
        
        public string Fehlernummer {
            get {
                return this.fehlernummerField;
            }
            set {
                this.fehlernummerField = value;
            }
        }
        
        public string Fehlertext {
            get {
                return this.fehlertextField;
            }
            set {
                this.fehlertextField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung {
        
        private string dateifolgenummer_OriginalField;
        
        private SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefung[] kernpruefungField;
        
        public string Dateifolgenummer_Original {
            get {
                return this.dateifolgenummer_OriginalField;
            }
            set {
                this.dateifolgenummer_OriginalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Kernpruefung")]
        public SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefung[] Kernpruefung {
            get {
                return this.kernpruefungField;
            }
            set {
                this.kernpruefungField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefung {
        
        private string datensatz_IDField;
        
        private SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefungFehlercode[] fehlercodeField;
        
        public string Datensatz_ID {
            get {
                return this.datensatz_IDField;
            }
            set {
                this.datensatz_IDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Fehlercode")]
        public SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefungFehlercode[] Fehlercode {
            get {
                return this.fehlercodeField;
            }
            set {
                this.fehlercodeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefungFehlercode {
        
        private string fehlernummerField;
        
        private string fehlertextField;
        
        public string Fehlernummer {
            get {
                return this.fehlernummerField;
            }
            set {
                this.fehlernummerField = value;
            }
        }
        
        public string Fehlertext {
            get {
                return this.fehlertextField;
            }
            set {
                this.fehlertextField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler {
        
        private string fehlertext_ParserField;
        
        public string Fehlertext_Parser {
            get {
                return this.fehlertext_ParserField;
            }
            set {
                this.fehlertext_ParserField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung {
        
        private string dateifolgenummer_OriginalField;
        
        public string Dateifolgenummer_Original {
            get {
                return this.dateifolgenummer_OriginalField;
            }
            set {
                this.dateifolgenummer_OriginalField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/1.0")]
    public partial class SVTOAGSendungs_BodyVerfahren {
        
        private Rueckmeldung_eAU_KK[] rueckmeldung_eAU_KKField;
        
        [System.Xml.Serialization.XmlElementAttribute("Rueckmeldung_eAU_KK", Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
        public Rueckmeldung_eAU_KK[] Rueckmeldung_eAU_KK {
            get {
                return this.rueckmeldung_eAU_KKField;
            }
            set {
                this.rueckmeldung_eAU_KKField = value;
            }
        }
    }
}
