namespace eAU_1_0 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/Basistypen_Complex")]
    public partial class SteuerungsdatenType {
        
        private string absendernummerField;
        private string empfaengernummerField;
        private System.DateTime datum_ErstellungField;
        private string prod_IDField;
        private string mod_IDField;
        private string datensatz_IDField;
        private string aktenzeichen_VerursacherField;

        private SteuerungsdatenTypeStornierung stornierungField;
        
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
        
        public string Datensatz_ID {
            get {
                return this.datensatz_IDField;
            }
            set {
                this.datensatz_IDField = value;
            }
        }
        
        public string Aktenzeichen_Verursacher {
            get {
                return this.aktenzeichen_VerursacherField;
            }
            set {
                this.aktenzeichen_VerursacherField = value;
            }
        }
        
        public SteuerungsdatenTypeStornierung Stornierung {
            get {
                return this.stornierungField;
            }
            set {
                this.stornierungField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/Basistypen_Complex")]
    public partial class SteuerungsdatenTypeStornierung {
        
        private SteuerungsdatenTypeStornierungStornokennzeichen stornokennzeichenField;
        private string datensatz_ID_UrsprungsmeldungField;
        
        public SteuerungsdatenTypeStornierungStornokennzeichen Stornokennzeichen {
            get {
                return this.stornokennzeichenField;
            }
            set {
                this.stornokennzeichenField = value;
            }
        }
        
        public string Datensatz_ID_Ursprungsmeldung {
            get {
                return this.datensatz_ID_UrsprungsmeldungField;
            }
            set {
                this.datensatz_ID_UrsprungsmeldungField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/Basistypen_Complex")]
    public partial class Name_Ergaenzung_Ctp {        
        private string geburtsnameField;
        private string geburtsdatumField;
        private string geburtsortField;

        public string Geburtsname {
            get {
                return this.geburtsnameField;
            }
            set {
                this.geburtsnameField = value;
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

        public string Geburtsort {
            get {
                return this.geburtsortField;
            }
            set {
                this.geburtsortField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/Basistypen_Complex")]
    public partial class Angaben_Name_Ctp {
        
        private Kennzeichen_MWX_Typ geschlechtField;
        private string vornameField;
        private string familiennameField;
        private string vSNRField;
        
        public Kennzeichen_MWX_Typ Geschlecht {
            get {
                return this.geschlechtField;
            }
            set {
                this.geschlechtField = value;
            }
        }
        
        public string Vorname {
            get {
                return this.vornameField;
            }
            set {
                this.vornameField = value;
            }
        }
        
        public string Familienname {
            get {
                return this.familiennameField;
            }
            set {
                this.familiennameField = value;
            }
        }
        
        public string VSNR {
            get {
                return this.vSNRField;
            }
            set {
                this.vSNRField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/Basistypen_Complex")]
    public partial class AnsprechpartnerType {
        
        private AnsprechpartnerTypeGeschlecht geschlechtField;
        
        private bool geschlechtFieldSpecified;
        
        private string name_AnsprechpartnerField;
        
        private string telefon_AnsprechpartnerField;
        
        private string fAX_AnsprechpartnerField;
        
        private string e_Mail_AnsprechpartnerField;
        
        private string name_1Field;
        
        private string name_2Field;
        
        private string name_3Field;
        
        private string pLZField;
        
        private string ortField;
        
        private string strasseField;
        
        private string haus_NrField;

        public AnsprechpartnerTypeGeschlecht Geschlecht {
            get {
                return this.geschlechtField;
            }
            set {
                this.geschlechtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GeschlechtSpecified {
            get {
                return this.geschlechtFieldSpecified;
            }
            set {
                this.geschlechtFieldSpecified = value;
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
        
        public string Telefon_Ansprechpartner {
            get {
                return this.telefon_AnsprechpartnerField;
            }
            set {
                this.telefon_AnsprechpartnerField = value;
            }
        }
        
        public string FAX_Ansprechpartner {
            get {
                return this.fAX_AnsprechpartnerField;
            }
            set {
                this.fAX_AnsprechpartnerField = value;
            }
        }
        
        public string E_Mail_Ansprechpartner {
            get {
                return this.e_Mail_AnsprechpartnerField;
            }
            set {
                this.e_Mail_AnsprechpartnerField = value;
            }
        }
        
        public string Name_1 {
            get {
                return this.name_1Field;
            }
            set {
                this.name_1Field = value;
            }
        }
        
        public string Name_2 {
            get {
                return this.name_2Field;
            }
            set {
                this.name_2Field = value;
            }
        }
        
        public string Name_3 {
            get {
                return this.name_3Field;
            }
            set {
                this.name_3Field = value;
            }
        }
        
        public string PLZ {
            get {
                return this.pLZField;
            }
            set {
                this.pLZField = value;
            }
        }
        
        public string Ort {
            get {
                return this.ortField;
            }
            set {
                this.ortField = value;
            }
        }
        
        public string Strasse {
            get {
                return this.strasseField;
            }
            set {
                this.strasseField = value;
            }
        }
        
        public string Haus_Nr {
            get {
                return this.haus_NrField;
            }
            set {
                this.haus_NrField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/Basistypen_Complex")]
    public partial class SteuerungsdatenKKType {
        
        private string absendernummerField;
        
        private string empfaengernummerField;
        
        private System.DateTime datum_ErstellungField;
        
        private string prod_IDField;
        
        private string mod_IDField;
        
        private string datensatz_IDField;
        
        private string aktenzeichen_VerursacherField;
        
        private SteuerungsdatenKKTypeStornierung stornierungField;
        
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
        
        public string Datensatz_ID {
            get {
                return this.datensatz_IDField;
            }
            set {
                this.datensatz_IDField = value;
            }
        }
        
        public string Aktenzeichen_Verursacher {
            get {
                return this.aktenzeichen_VerursacherField;
            }
            set {
                this.aktenzeichen_VerursacherField = value;
            }
        }
        
        public SteuerungsdatenKKTypeStornierung Stornierung {
            get {
                return this.stornierungField;
            }
            set {
                this.stornierungField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/Basistypen_Complex")]
    public partial class SteuerungsdatenKKTypeStornierung {
        
        private SteuerungsdatenKKTypeStornierungStornokennzeichen stornokennzeichenField;
        
        private string datensatz_ID_UrsprungsmeldungField;
        
        public SteuerungsdatenKKTypeStornierungStornokennzeichen Stornokennzeichen {
            get {
                return this.stornokennzeichenField;
            }
            set {
                this.stornokennzeichenField = value;
            }
        }
        
        public string Datensatz_ID_Ursprungsmeldung {
            get {
                return this.datensatz_ID_UrsprungsmeldungField;
            }
            set {
                this.datensatz_ID_UrsprungsmeldungField = value;
            }
        }
    }
}
