namespace eAU_1_0 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/1.0.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/1.0.0", IsNullable=false)]
    public partial class Anforderung_eAU_AG {
        
        private SteuerungsdatenType steuerungsdatenField;
        
        private string betriebsnummer_VerursacherField;
        
        private string bBNR_AbrechnungsstelleField;
        
        private AnsprechpartnerType ansprechpartnerField;
        
        private Anforderung_eAU_AGAngaben_zum_Arbeitnehmer angaben_zum_ArbeitnehmerField;
        
        private System.DateTime aU_ab_AGField;
        
        private string versionsnummerField;
        
        public Anforderung_eAU_AG() {
            this.versionsnummerField = "1.0.0";
        }
        
        public SteuerungsdatenType Steuerungsdaten {
            get {
                return this.steuerungsdatenField;
            }
            set {
                this.steuerungsdatenField = value;
            }
        }
        
        public string Betriebsnummer_Verursacher {
            get {
                return this.betriebsnummer_VerursacherField;
            }
            set {
                this.betriebsnummer_VerursacherField = value;
            }
        }
        
        public string BBNR_Abrechnungsstelle {
            get {
                return this.bBNR_AbrechnungsstelleField;
            }
            set {
                this.bBNR_AbrechnungsstelleField = value;
            }
        }
        
        public AnsprechpartnerType Ansprechpartner {
            get {
                return this.ansprechpartnerField;
            }
            set {
                this.ansprechpartnerField = value;
            }
        }
        
        public Anforderung_eAU_AGAngaben_zum_Arbeitnehmer Angaben_zum_Arbeitnehmer {
            get {
                return this.angaben_zum_ArbeitnehmerField;
            }
            set {
                this.angaben_zum_ArbeitnehmerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime AU_ab_AG {
            get {
                return this.aU_ab_AGField;
            }
            set {
                this.aU_ab_AGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Versionsnummer {
            get {
                return this.versionsnummerField;
            }
            set {
                this.versionsnummerField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/1.0.0")]
    public partial class Anforderung_eAU_AGAngaben_zum_Arbeitnehmer {        
        private Angaben_Name_Ctp eAU_Grundangabe_NameField;
        private Anforderung_eAU_AGAngaben_zum_ArbeitnehmerEAU_Namensergaenzungen eAU_NamensergaenzungenField;

        public Angaben_Name_Ctp eAU_Grundangabe_Name {
            get {
                return this.eAU_Grundangabe_NameField;
            }
            set {
                this.eAU_Grundangabe_NameField = value;
            }
        }

        public Anforderung_eAU_AGAngaben_zum_ArbeitnehmerEAU_Namensergaenzungen eAU_Namensergaenzungen {
            get {
                return this.eAU_NamensergaenzungenField;
            }
            set {
                this.eAU_NamensergaenzungenField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/1.0.0")]
    public partial class Anforderung_eAU_AGAngaben_zum_ArbeitnehmerEAU_Namensergaenzungen : Name_Ergaenzung_Ctp {
    }
}
