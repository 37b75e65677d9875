namespace eAU_2_0
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.4084.0.
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/2.0")]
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
        
        private Geschlecht_Stp anrede_AnsprechpartnerField;
        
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
        
        public Geschlecht_Stp Anrede_Ansprechpartner {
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
