// The eAU 2.0 request (Anforderung_eAU_AG: control data, request or cancellation), in the layout of xsd.exe's output beside it; written from the request generator,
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/2.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/2.0", IsNullable=false)]
    public partial class Anforderung_eAU_AG {
        
        private SteuerungsdatenType steuerungsdatenField;
        
        private Anforderung_eAU_AGArt_der_Meldung art_der_MeldungField;
        
        private string versionsnummerField;
        
        public Anforderung_eAU_AG() {
            this.versionsnummerField = "2.0.0";
        }
        
        public SteuerungsdatenType Steuerungsdaten {
            get {
                return this.steuerungsdatenField;
            }
            set {
                this.steuerungsdatenField = value;
            }
        }
        
        public Anforderung_eAU_AGArt_der_Meldung Art_der_Meldung {
            get {
                return this.art_der_MeldungField;
            }
            set {
                this.art_der_MeldungField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/2.0")]
    public partial class Anforderung_eAU_AGArt_der_Meldung {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Anforderung", typeof(Anforderung_eAU_AGArt_der_MeldungAnforderung))]
        [System.Xml.Serialization.XmlElementAttribute("Stornierung", typeof(StornierungType))]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/2.0")]
    public partial class Anforderung_eAU_AGArt_der_MeldungAnforderung {
        
        private string betriebsnummer_VerursacherField;
        
        private string bBNR_AbrechnungsstelleField;
        
        private AnsprechpartnerType ansprechpartnerField;
        
        private Anforderung_eAU_AGArt_der_MeldungAnforderungAngaben_zum_Arbeitnehmer angaben_zum_ArbeitnehmerField;
        
        private System.DateTime abwesenheit_ab_AGField;
        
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
        
        public Anforderung_eAU_AGArt_der_MeldungAnforderungAngaben_zum_Arbeitnehmer Angaben_zum_Arbeitnehmer {
            get {
                return this.angaben_zum_ArbeitnehmerField;
            }
            set {
                this.angaben_zum_ArbeitnehmerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Abwesenheit_ab_AG {
            get {
                return this.abwesenheit_ab_AGField;
            }
            set {
                this.abwesenheit_ab_AGField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/2.0")]
    public partial class Anforderung_eAU_AGArt_der_MeldungAnforderungAngaben_zum_Arbeitnehmer {
        
        private Angaben_Name_Ctp eAU_Grundangabe_NameField;
        
        private Angaben_IdentifikationType angaben_IdentifikationField;
        
        private string geburtsdatumField;
        
        public Angaben_Name_Ctp eAU_Grundangabe_Name {
            get {
                return this.eAU_Grundangabe_NameField;
            }
            set {
                this.eAU_Grundangabe_NameField = value;
            }
        }
        
        public Angaben_IdentifikationType Angaben_Identifikation {
            get {
                return this.angaben_IdentifikationField;
            }
            set {
                this.angaben_IdentifikationField = value;
            }
        }
        
        public string Geburtsdatum {
            get {
                return this.geburtsdatumField;
            }
            set {
                this.geburtsdatumField = value;
            }
        }
    }
}
