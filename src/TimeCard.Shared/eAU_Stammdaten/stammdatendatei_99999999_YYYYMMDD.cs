namespace eAU_Stammdaten {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelle {
        
        private StammdatendateiEinzugsstelleAdressdaten adressdatenField;
        
        private StammdatendateiEinzugsstelleAbrechnungsdaten[] abrechnungsdatenField;
        
        private string bbnrField;
        
        private string kassenartField;
        
        private System.DateTime gueltig_abField;
        
        private bool gueltig_abFieldSpecified;
        
        private System.DateTime gueltig_bisField;
        
        private bool gueltig_bisFieldSpecified;
        
        private string nachfolge_bnField;
        
        private System.DateTime letzte_aenderungField;
        
        public StammdatendateiEinzugsstelleAdressdaten Adressdaten {
            get {
                return this.adressdatenField;
            }
            set {
                this.adressdatenField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Abrechnungsdaten")]
        public StammdatendateiEinzugsstelleAbrechnungsdaten[] Abrechnungsdaten
        {
            get
            {
                return this.abrechnungsdatenField;
            }
            set
            {
                this.abrechnungsdatenField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bbnr {
            get {
                return this.bbnrField;
            }
            set {
                this.bbnrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="positiveInteger")]
        public string kassenart {
            get {
                return this.kassenartField;
            }
            set {
                this.kassenartField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_ab {
            get {
                return this.gueltig_abField;
            }
            set {
                this.gueltig_abField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gueltig_abSpecified {
            get {
                return this.gueltig_abFieldSpecified;
            }
            set {
                this.gueltig_abFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_bis {
            get {
                return this.gueltig_bisField;
            }
            set {
                this.gueltig_bisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gueltig_bisSpecified {
            get {
                return this.gueltig_bisFieldSpecified;
            }
            set {
                this.gueltig_bisFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string nachfolge_bn {
            get {
                return this.nachfolge_bnField;
            }
            set {
                this.nachfolge_bnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdaten {
        
        private string kurzbezeichnungField;
        
        private string name_1Field;
        
        private string name_2Field;
        
        private string name_3Field;

        private Anschrift_Ctp[] anschriftField;
        
        private StammdatendateiEinzugsstelleAdressdatenAnschrift_postalisch[] anschrift_postalischField;
        
        private string weburlField;
        
        private string glaeubiger_IdField;
        
        private StammdatendateiEinzugsstelleAdressdatenKontodaten[] kontodatenField;
        
        private StammdatendateiEinzugsstelleAdressdatenDFUE[] dFUEField;
        
        private StammdatendateiEinzugsstelleAdressdatenIK[] ikField;
        
        private StammdatendateiEinzugsstelleAdressdatenDav_Ik[] dav_IkField;
        
        public string Kurzbezeichnung {
            get {
                return this.kurzbezeichnungField;
            }
            set {
                this.kurzbezeichnungField = value;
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

        [System.Xml.Serialization.XmlElementAttribute("Anschrift")]
        public Anschrift_Ctp[] Anschrift
        {
            get
            {
                return this.anschriftField;
            }
            set
            {
                this.anschriftField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Anschrift_postalisch")]
        public StammdatendateiEinzugsstelleAdressdatenAnschrift_postalisch[] Anschrift_postalisch {
            get {
                return this.anschrift_postalischField;
            }
            set {
                this.anschrift_postalischField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Weburl {
            get {
                return this.weburlField;
            }
            set {
                this.weburlField = value;
            }
        }
        
        public string Glaeubiger_Id {
            get {
                return this.glaeubiger_IdField;
            }
            set {
                this.glaeubiger_IdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Kontodaten")]
        public StammdatendateiEinzugsstelleAdressdatenKontodaten[] Kontodaten {
            get {
                return this.kontodatenField;
            }
            set {
                this.kontodatenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DFUE")]
        public StammdatendateiEinzugsstelleAdressdatenDFUE[] DFUE {
            get {
                return this.dFUEField;
            }
            set {
                this.dFUEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Ik")]
        public StammdatendateiEinzugsstelleAdressdatenIK[] Ik {
            get {
                return this.ikField;
            }
            set {
                this.ikField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Dav_Ik")]
        public StammdatendateiEinzugsstelleAdressdatenDav_Ik[] Dav_Ik {
            get {
                return this.dav_IkField;
            }
            set {
                this.dav_IkField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdatenAnschrift_postalisch : Anschrift_Ctp {
        
        private string verfahrenField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string verfahren {
            get {
                return this.verfahrenField;
            }
            set {
                this.verfahrenField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdatenKontodaten {
        
        private string name_InhaberField;
        
        private string name_BankField;
        
        private string ibanField;
        
        private string bicField;
        
        private System.DateTime gueltig_abField;
        
        private bool gueltig_abFieldSpecified;
        
        private System.DateTime gueltig_bisField;
        
        private bool gueltig_bisFieldSpecified;
        
        private System.DateTime letzte_aenderungField;
        
        public string Name_Inhaber {
            get {
                return this.name_InhaberField;
            }
            set {
                this.name_InhaberField = value;
            }
        }
        
        public string Name_Bank {
            get {
                return this.name_BankField;
            }
            set {
                this.name_BankField = value;
            }
        }
        
        public string Iban {
            get {
                return this.ibanField;
            }
            set {
                this.ibanField = value;
            }
        }
        
        public string Bic {
            get {
                return this.bicField;
            }
            set {
                this.bicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_ab {
            get {
                return this.gueltig_abField;
            }
            set {
                this.gueltig_abField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gueltig_abSpecified {
            get {
                return this.gueltig_abFieldSpecified;
            }
            set {
                this.gueltig_abFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_bis {
            get {
                return this.gueltig_bisField;
            }
            set {
                this.gueltig_bisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gueltig_bisSpecified {
            get {
                return this.gueltig_bisFieldSpecified;
            }
            set {
                this.gueltig_bisFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdatenDFUE {
        
        private StammdatendateiEinzugsstelleAdressdatenDFUEDavbn davbnField;
        
        private StammdatendateiEinzugsstelleAdressdatenDFUEAstbn astbnField;
        
        private System.DateTime letzte_aenderungField;
        
        private System.DateTime gueltig_abField;
        
        public StammdatendateiEinzugsstelleAdressdatenDFUEDavbn Davbn {
            get {
                return this.davbnField;
            }
            set {
                this.davbnField = value;
            }
        }
        
        public StammdatendateiEinzugsstelleAdressdatenDFUEAstbn Astbn {
            get {
                return this.astbnField;
            }
            set {
                this.astbnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_ab {
            get {
                return this.gueltig_abField;
            }
            set {
                this.gueltig_abField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdatenDFUEDavbn {
        
        private string bbnrField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bbnr {
            get {
                return this.bbnrField;
            }
            set {
                this.bbnrField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdatenDFUEAstbn {
        
        private string bbnrField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bbnr {
            get {
                return this.bbnrField;
            }
            set {
                this.bbnrField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdatenIK {
        
        private string iknrField;
        
        private System.DateTime letzte_aenderungField;
        
        private System.DateTime gueltig_abField;
        
        private System.DateTime gueltig_bisField;
        
        private bool gueltig_bisFieldSpecified;
        
        public string Iknr {
            get {
                return this.iknrField;
            }
            set {
                this.iknrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_ab {
            get {
                return this.gueltig_abField;
            }
            set {
                this.gueltig_abField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_bis {
            get {
                return this.gueltig_bisField;
            }
            set {
                this.gueltig_bisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gueltig_bisSpecified {
            get {
                return this.gueltig_bisFieldSpecified;
            }
            set {
                this.gueltig_bisFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAdressdatenDav_Ik {
        
        private string[] verfahrenskennungField;
        
        private System.DateTime letzte_aenderungField;
        
        private System.DateTime gueltig_abField;
        
        private System.DateTime gueltig_bisField;
        
        private bool gueltig_bisFieldSpecified;
        
        private string iknr_nutzerField;
        
        private string iknr_physikalischField;
        
        [System.Xml.Serialization.XmlElementAttribute("Verfahrenskennung")]
        public string[] Verfahrenskennung {
            get {
                return this.verfahrenskennungField;
            }
            set {
                this.verfahrenskennungField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_ab {
            get {
                return this.gueltig_abField;
            }
            set {
                this.gueltig_abField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_bis {
            get {
                return this.gueltig_bisField;
            }
            set {
                this.gueltig_bisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gueltig_bisSpecified {
            get {
                return this.gueltig_bisFieldSpecified;
            }
            set {
                this.gueltig_bisFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string iknr_nutzer {
            get {
                return this.iknr_nutzerField;
            }
            set {
                this.iknr_nutzerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string iknr_physikalisch {
            get {
                return this.iknr_physikalischField;
            }
            set {
                this.iknr_physikalischField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAbrechnungsdaten {
        
        private StammdatendateiEinzugsstelleAbrechnungsdatenUme[] umeField;
        
        private StammdatendateiEinzugsstelleAbrechnungsdatenKibs[] kibsField;
        
        [System.Xml.Serialization.XmlElementAttribute("Ume")]
        public StammdatendateiEinzugsstelleAbrechnungsdatenUme[] Ume {
            get {
                return this.umeField;
            }
            set {
                this.umeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Kibs")]
        public StammdatendateiEinzugsstelleAbrechnungsdatenKibs[] Kibs {
            get {
                return this.kibsField;
            }
            set {
                this.kibsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAbrechnungsdatenUme {
        
        private StammdatendateiEinzugsstelleAbrechnungsdatenUmeUmlage[] umlageField;
        
        private string bbnr_dienstleisterField;
        
        private System.DateTime gueltig_abField;
        
        private System.DateTime letzte_aenderungField;
        
        [System.Xml.Serialization.XmlElementAttribute("Umlage")]
        public StammdatendateiEinzugsstelleAbrechnungsdatenUmeUmlage[] Umlage {
            get {
                return this.umlageField;
            }
            set {
                this.umlageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bbnr_dienstleister {
            get {
                return this.bbnr_dienstleisterField;
            }
            set {
                this.bbnr_dienstleisterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime gueltig_ab {
            get {
                return this.gueltig_abField;
            }
            set {
                this.gueltig_abField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAbrechnungsdatenUmeUmlage {
        
        private decimal erstattungssatzField;
        
        private int bbg_U1_U2_MutterschaftField;
        
        private decimal umlagesatzField;
        
        private bool umlagesatzFieldSpecified;
        
        private int bbg_U2_BeschaeftigungsverbotField;
        
        private bool bbg_U2_BeschaeftigungsverbotFieldSpecified;
        
        private int erstattung_Beitrag_TpField;
        
        private decimal erstattung_Tat_PauschField;
        
        private bool erstattung_Tat_PauschFieldSpecified;

        private string idField;

        public StammdatendateiEinzugsstelleAbrechnungsdatenUmeUmlage() {
            this.erstattung_Beitrag_TpField = 9;
        }

        public decimal Erstattungssatz {
            get {
                return this.erstattungssatzField;
            }
            set {
                this.erstattungssatzField = value;
            }
        }
        
        public int Bbg_U1_U2_Mutterschaft {
            get {
                return this.bbg_U1_U2_MutterschaftField;
            }
            set {
                this.bbg_U1_U2_MutterschaftField = value;
            }
        }
        
        public decimal Umlagesatz {
            get {
                return this.umlagesatzField;
            }
            set {
                this.umlagesatzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UmlagesatzSpecified {
            get {
                return this.umlagesatzFieldSpecified;
            }
            set {
                this.umlagesatzFieldSpecified = value;
            }
        }
        
        public int Bbg_U2_Beschaeftigungsverbot {
            get {
                return this.bbg_U2_BeschaeftigungsverbotField;
            }
            set {
                this.bbg_U2_BeschaeftigungsverbotField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Bbg_U2_BeschaeftigungsverbotSpecified {
            get {
                return this.bbg_U2_BeschaeftigungsverbotFieldSpecified;
            }
            set {
                this.bbg_U2_BeschaeftigungsverbotFieldSpecified = value;
            }
        }
        
        public int Erstattung_Beitrag_Tp {
            get {
                return this.erstattung_Beitrag_TpField;
            }
            set {
                this.erstattung_Beitrag_TpField = value;
            }
        }
        
        public decimal Erstattung_Tat_Pausch {
            get {
                return this.erstattung_Tat_PauschField;
            }
            set {
                this.erstattung_Tat_PauschField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Erstattung_Tat_PauschSpecified {
            get {
                return this.erstattung_Tat_PauschFieldSpecified;
            }
            set {
                this.erstattung_Tat_PauschFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAbrechnungsdatenKibs {
        
        private StammdatendateiEinzugsstelleAbrechnungsdatenKibsBeitragssatz beitragssatzField;
        
        private System.DateTime ag_Gueltig_AbField;
        
        private System.DateTime zs_Gueltig_AbField;
        
        private System.DateTime zs_Gueltig_Ab_FusionField;
        
        private bool zs_Gueltig_Ab_FusionFieldSpecified;
        
        private System.DateTime letzte_aenderungField;
        
        public StammdatendateiEinzugsstelleAbrechnungsdatenKibsBeitragssatz Beitragssatz {
            get {
                return this.beitragssatzField;
            }
            set {
                this.beitragssatzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Ag_Gueltig_Ab {
            get {
                return this.ag_Gueltig_AbField;
            }
            set {
                this.ag_Gueltig_AbField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Zs_Gueltig_Ab {
            get {
                return this.zs_Gueltig_AbField;
            }
            set {
                this.zs_Gueltig_AbField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Zs_Gueltig_Ab_Fusion {
            get {
                return this.zs_Gueltig_Ab_FusionField;
            }
            set {
                this.zs_Gueltig_Ab_FusionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Zs_Gueltig_Ab_FusionSpecified {
            get {
                return this.zs_Gueltig_Ab_FusionFieldSpecified;
            }
            set {
                this.zs_Gueltig_Ab_FusionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiEinzugsstelleAbrechnungsdatenKibsBeitragssatz {
        
        private decimal valueField;
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public decimal Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiDatenannahmestelle {
        
        private string orgtypField;
        
        private string davbzField;
        
        private string davemailField;
        
        private System.DateTime dav_Gueltig_AbField;
        
        private bool dav_Gueltig_AbFieldSpecified;
        
        private System.DateTime dav_Gueltig_BisField;
        
        private bool dav_Gueltig_BisFieldSpecified;
        
        private string bbnrField;
        
        private string nachfolge_bnField;
        
        private System.DateTime letzte_aenderungField;
        
        public string Orgtyp {
            get {
                return this.orgtypField;
            }
            set {
                this.orgtypField = value;
            }
        }
        
        public string Davbz {
            get {
                return this.davbzField;
            }
            set {
                this.davbzField = value;
            }
        }
        
        public string Davemail {
            get {
                return this.davemailField;
            }
            set {
                this.davemailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Dav_Gueltig_Ab {
            get {
                return this.dav_Gueltig_AbField;
            }
            set {
                this.dav_Gueltig_AbField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Dav_Gueltig_AbSpecified {
            get {
                return this.dav_Gueltig_AbFieldSpecified;
            }
            set {
                this.dav_Gueltig_AbFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Dav_Gueltig_Bis {
            get {
                return this.dav_Gueltig_BisField;
            }
            set {
                this.dav_Gueltig_BisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Dav_Gueltig_BisSpecified {
            get {
                return this.dav_Gueltig_BisFieldSpecified;
            }
            set {
                this.dav_Gueltig_BisFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bbnr {
            get {
                return this.bbnrField;
            }
            set {
                this.bbnrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string nachfolge_bn {
            get {
                return this.nachfolge_bnField;
            }
            set {
                this.nachfolge_bnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime letzte_aenderung {
            get {
                return this.letzte_aenderungField;
            }
            set {
                this.letzte_aenderungField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiUnfallversicherung {
        
        private StammdatendateiUnfallversicherungStammdaten_UV_Traeger[] stammdaten_UV_TraegerField;
        
        private StammdatendateiUnfallversicherungVollarbeiterrichtwert[] vollarbeiterrichtwertField;
        
        [System.Xml.Serialization.XmlElementAttribute("Stammdaten_UV_Traeger")]
        public StammdatendateiUnfallversicherungStammdaten_UV_Traeger[] Stammdaten_UV_Traeger {
            get {
                return this.stammdaten_UV_TraegerField;
            }
            set {
                this.stammdaten_UV_TraegerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Vollarbeiterrichtwert")]
        public StammdatendateiUnfallversicherungVollarbeiterrichtwert[] Vollarbeiterrichtwert {
            get {
                return this.vollarbeiterrichtwertField;
            }
            set {
                this.vollarbeiterrichtwertField = value;
            }
        }
    }
}
