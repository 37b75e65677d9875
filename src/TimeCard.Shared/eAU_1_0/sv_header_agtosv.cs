// The eAU 1.0 send envelope (SV header AGTOSV: header, Vorlaufsatz, Kommunikationsdaten, body), in the layout of xsd.exe's output beside it; written from the request generator
// and the reply reader (EAURequestGenV1, EAUResponseReaderV1), the schema files themselves are not in the repository.
namespace eAU_1_0 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/1.0", IsNullable=false)]
    public partial class AGTOSV {
        
        private AGTOSVSendungHeaderAGTOSV sendungHeaderAGTOSVField;
        
        private Anforderung_eAU_AG[] sendungs_BodyField;
        
        private string versionsnummerField;
        
        public AGTOSVSendungHeaderAGTOSV SendungHeaderAGTOSV {
            get {
                return this.sendungHeaderAGTOSVField;
            }
            set {
                this.sendungHeaderAGTOSVField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Anforderung_eAU_AG", Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/1.0.0", IsNullable=false)]
        public Anforderung_eAU_AG[] Sendungs_Body {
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/1.0")]
    public partial class AGTOSVSendungHeaderAGTOSV {
        
        private AGTOSVSendungHeaderAGTOSVVorlaufsatz vorlaufsatzField;
        
        private AGTOSVSendungHeaderAGTOSVKommunikationsdaten kommunikationsdatenField;
        
        private string versionsnummerField;
        
        public AGTOSVSendungHeaderAGTOSVVorlaufsatz Vorlaufsatz {
            get {
                return this.vorlaufsatzField;
            }
            set {
                this.vorlaufsatzField = value;
            }
        }
        
        public AGTOSVSendungHeaderAGTOSVKommunikationsdaten Kommunikationsdaten {
            get {
                return this.kommunikationsdatenField;
            }
            set {
                this.kommunikationsdatenField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/1.0")]
    public partial class AGTOSVSendungHeaderAGTOSVVorlaufsatz {
        
        private AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal verfahrensmerkmalField;
        
        private string absendernummerField;
        
        private string empfaengernummerField;
        
        private System.DateTime datum_ErstellungField;
        
        private string dateifolgenummerField;
        
        public AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal Verfahrensmerkmal {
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/1.0")]
    public enum AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal {
        
        /// <remarks/>
        EAA,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/1.0")]
    public partial class AGTOSVSendungHeaderAGTOSVKommunikationsdaten {
        
        private string prod_IDField;
        
        private string mod_IDField;
        
        private string name_DateierstellerField;
        
        private string name_Dateiersteller_2Field;
        
        private string name_Dateiersteller_3Field;
        
        private string pLZ_BetriebField;
        
        private string ort_BetriebField;
        
        private string strasse_BetriebField;
        
        private string hausnummer_BetriebField;
        
        private Kennzeichen_MWX_Typ anrede_AnsprechpartnerField;
        
        private string name_AnsprechpartnerField;
        
        private string telefonnummer_AnsprechpartnerField;
        
        private string faxnummer_AnsprechpartnerField;
        
        private string eMail_AnsprechpartnerField;
        
        public string Prod_ID {
            get {
                return this.prod_IDField;
            }
            set {
                this.prod_IDField = value;
            }
        }
        
        public string Mod_ID {
            get {
                return this.mod_IDField;
            }
            set {
                this.mod_IDField = value;
            }
        }
        
        public string Name_Dateiersteller {
            get {
                return this.name_DateierstellerField;
            }
            set {
                this.name_DateierstellerField = value;
            }
        }
        
        public string Name_Dateiersteller_2 {
            get {
                return this.name_Dateiersteller_2Field;
            }
            set {
                this.name_Dateiersteller_2Field = value;
            }
        }
        
        public string Name_Dateiersteller_3 {
            get {
                return this.name_Dateiersteller_3Field;
            }
            set {
                this.name_Dateiersteller_3Field = value;
            }
        }
        
        public string PLZ_Betrieb {
            get {
                return this.pLZ_BetriebField;
            }
            set {
                this.pLZ_BetriebField = value;
            }
        }
        
        public string Ort_Betrieb {
            get {
                return this.ort_BetriebField;
            }
            set {
                this.ort_BetriebField = value;
            }
        }
        
        public string Strasse_Betrieb {
            get {
                return this.strasse_BetriebField;
            }
            set {
                this.strasse_BetriebField = value;
            }
        }
        
        public string Hausnummer_Betrieb {
            get {
                return this.hausnummer_BetriebField;
            }
            set {
                this.hausnummer_BetriebField = value;
            }
        }
        
        public Kennzeichen_MWX_Typ Anrede_Ansprechpartner {
            get {
                return this.anrede_AnsprechpartnerField;
            }
            set {
                this.anrede_AnsprechpartnerField = value;
            }
        }
        
        public string Name_Ansprechpartner {
            get {
                return this.name_AnsprechpartnerField;
            }
            set {
                this.name_AnsprechpartnerField = value;
            }
        }
        
        public string Telefonnummer_Ansprechpartner {
            get {
                return this.telefonnummer_AnsprechpartnerField;
            }
            set {
                this.telefonnummer_AnsprechpartnerField = value;
            }
        }
        
        public string Faxnummer_Ansprechpartner {
            get {
                return this.faxnummer_AnsprechpartnerField;
            }
            set {
                this.faxnummer_AnsprechpartnerField = value;
            }
        }
        
        public string EMail_Ansprechpartner {
            get {
                return this.eMail_AnsprechpartnerField;
            }
            set {
                this.eMail_AnsprechpartnerField = value;
            }
        }
    }
}
