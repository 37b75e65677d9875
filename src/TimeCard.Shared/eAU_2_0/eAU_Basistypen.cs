// The eAU 2.0 base types (contact, name, identification, cancellation, sex, procedure mark), in the layout of xsd.exe's output beside it; written from the request generator,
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0")]
    public partial class AnsprechpartnerType {
        
        private string name_AnsprechpartnerField;
        
        private string telefon_AnsprechpartnerField;
        
        private string fAX_AnsprechpartnerField;
        
        private string e_Mail_AnsprechpartnerField;
        
        private string nameField;
        
        private string pLZField;
        
        private string ortField;
        
        private string strasseField;
        
        private string haus_NrField;
        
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
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0")]
    public partial class Angaben_Name_Ctp {
        
        private string vornameField;
        
        private string familiennameField;
        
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
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0")]
    public partial class Angaben_IdentifikationType {
        
        private string[] itemsField;
        
        private ItemsChoiceType[] itemsElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("Geburtsname", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Geburtsort", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("VSNR", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public string[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        /// <remarks/>
        Geburtsname,
        
        /// <remarks/>
        Geburtsort,
        
        /// <remarks/>
        VSNR,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0")]
    public partial class StornierungType {
        
        private string datensatz_ID_UrsprungsmeldungField;
        
        private string vornameField;
        
        private string familiennameField;
        
        private string geburtsdatumField;
        
        private Angaben_IdentifikationType angaben_zur_IdentifikationField;
        
        public string Datensatz_ID_Ursprungsmeldung {
            get {
                return this.datensatz_ID_UrsprungsmeldungField;
            }
            set {
                this.datensatz_ID_UrsprungsmeldungField = value;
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
        
        public string Geburtsdatum {
            get {
                return this.geburtsdatumField;
            }
            set {
                this.geburtsdatumField = value;
            }
        }
        
        public Angaben_IdentifikationType Angaben_zur_Identifikation {
            get {
                return this.angaben_zur_IdentifikationField;
            }
            set {
                this.angaben_zur_IdentifikationField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Simple_V2_0")]
    public enum Geschlecht_Stp {
        
        /// <remarks/>
        m,
        
        /// <remarks/>
        w,
        
        /// <remarks/>
        x,
        
        /// <remarks/>
        d,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/2.0")]
    public enum AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal {
        
        /// <remarks/>
        EAA,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0")]
    public partial class SteuerungsdatenType {
        
        private string absendernummerField;
        
        private string empfaengernummerField;
        
        private System.DateTime datum_ErstellungField;
        
        private string prod_IDField;
        
        private string mod_IDField;
        
        private string datensatz_IDField;
        
        private string aktenzeichen_VerursacherField;
        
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
        
        /// <summary>
        /// As the Vorlaufsatz's: taken as text in any form DateTime.Parse reads, written as xs:dateTime.
        /// </summary>
        public string Datum_Erstellung {
            get {
                return this.datum_ErstellungField.ToString("yyyy-MM-ddTHH:mm:ss");
            }
            set {
                this.datum_ErstellungField = System.DateTime.Parse(value);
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
    }
}
