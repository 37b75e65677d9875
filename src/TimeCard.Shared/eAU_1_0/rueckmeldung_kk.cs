namespace eAU_1_0 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1", IsNullable=false)]
    public partial class Rueckmeldung_eAU_KK {
        
        private SteuerungsdatenKKType steuerungsdatenKKField;
        
        private string betriebsnummer_VerursacherField;

        private AnsprechpartnerType ansprechpartnerField;

        private Rueckmeldung_eAU_KKAngaben_Arbeitnehmer angaben_ArbeitnehmerField;
        
        private string versionsnummerField;

        public Rueckmeldung_eAU_KK() {
            this.versionsnummerField = "1.0.1";
        }
        
        public SteuerungsdatenKKType SteuerungsdatenKK {
            get {
                return this.steuerungsdatenKKField;
            }
            set {
                this.steuerungsdatenKKField = value;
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
        
        public AnsprechpartnerType Ansprechpartner {
            get {
                return this.ansprechpartnerField;
            }
            set {
                this.ansprechpartnerField = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_Arbeitnehmer Angaben_Arbeitnehmer {
            get {
                return this.angaben_ArbeitnehmerField;
            }
            set {
                this.angaben_ArbeitnehmerField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public partial class Rueckmeldung_eAU_KKAngaben_Arbeitnehmer        {
        private Angaben_Name_Ctp eAU_Grundangabe_NameField;
        private Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AU angaben_zur_AUField;
        
        public Angaben_Name_Ctp eAU_Grundangabe_Name {
            get {
                return this.eAU_Grundangabe_NameField;
            }
            set {
                this.eAU_Grundangabe_NameField = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AU Angaben_zur_AU {
            get {
                return this.angaben_zur_AUField;
            }
            set {
                this.angaben_zur_AUField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/1.0.1")]
    public partial class Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AU {
        
        private System.DateTime aU_ab_AGField;
        
        private System.DateTime aU_seitField;
        
        private bool aU_seitFieldSpecified;
        
        private System.DateTime voraussichtlich_AU_bisField;
        
        private bool voraussichtlich_AU_bisFieldSpecified;
        
        private System.DateTime festgestellt_amField;
        
        private bool festgestellt_amFieldSpecified;
        
        private Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUKennzeichen_aktuelle_Arbeitsunfaehigkeit kennzeichen_aktuelle_ArbeitsunfaehigkeitField;
        
        private bool kennzeichen_aktuelle_ArbeitsunfaehigkeitFieldSpecified;
        
        private Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUArbeitsunfall arbeitsunfallField;
        
        private bool arbeitsunfallFieldSpecified;
        
        private Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUD_Arzt_zugewiesen d_Arzt_zugewiesenField;
        
        private bool d_Arzt_zugewiesenFieldSpecified;
        
        private Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUSonstiger_Unfall_Unfallfolgen sonstiger_Unfall_UnfallfolgenField;
        
        private bool sonstiger_Unfall_UnfallfolgenFieldSpecified;
        
        private Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUStationaerer_Aufenthalt stationaerer_AufenthaltField;

        private Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsart bescheinigungsartField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime AU_ab_AG {
            get {
                return this.aU_ab_AGField;
            }
            set {
                this.aU_ab_AGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime AU_seit {
            get {
                return this.aU_seitField;
            }
            set {
                this.aU_seitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AU_seitSpecified {
            get {
                return this.aU_seitFieldSpecified;
            }
            set {
                this.aU_seitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Voraussichtlich_AU_bis {
            get {
                return this.voraussichtlich_AU_bisField;
            }
            set {
                this.voraussichtlich_AU_bisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Voraussichtlich_AU_bisSpecified {
            get {
                return this.voraussichtlich_AU_bisFieldSpecified;
            }
            set {
                this.voraussichtlich_AU_bisFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime Festgestellt_am {
            get {
                return this.festgestellt_amField;
            }
            set {
                this.festgestellt_amField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Festgestellt_amSpecified {
            get {
                return this.festgestellt_amFieldSpecified;
            }
            set {
                this.festgestellt_amFieldSpecified = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUKennzeichen_aktuelle_Arbeitsunfaehigkeit Kennzeichen_aktuelle_Arbeitsunfaehigkeit {
            get {
                return this.kennzeichen_aktuelle_ArbeitsunfaehigkeitField;
            }
            set {
                this.kennzeichen_aktuelle_ArbeitsunfaehigkeitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Kennzeichen_aktuelle_ArbeitsunfaehigkeitSpecified {
            get {
                return this.kennzeichen_aktuelle_ArbeitsunfaehigkeitFieldSpecified;
            }
            set {
                this.kennzeichen_aktuelle_ArbeitsunfaehigkeitFieldSpecified = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUArbeitsunfall Arbeitsunfall {
            get {
                return this.arbeitsunfallField;
            }
            set {
                this.arbeitsunfallField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ArbeitsunfallSpecified {
            get {
                return this.arbeitsunfallFieldSpecified;
            }
            set {
                this.arbeitsunfallFieldSpecified = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUD_Arzt_zugewiesen D_Arzt_zugewiesen {
            get {
                return this.d_Arzt_zugewiesenField;
            }
            set {
                this.d_Arzt_zugewiesenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool D_Arzt_zugewiesenSpecified {
            get {
                return this.d_Arzt_zugewiesenFieldSpecified;
            }
            set {
                this.d_Arzt_zugewiesenFieldSpecified = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUSonstiger_Unfall_Unfallfolgen Sonstiger_Unfall_Unfallfolgen {
            get {
                return this.sonstiger_Unfall_UnfallfolgenField;
            }
            set {
                this.sonstiger_Unfall_UnfallfolgenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Sonstiger_Unfall_UnfallfolgenSpecified {
            get {
                return this.sonstiger_Unfall_UnfallfolgenFieldSpecified;
            }
            set {
                this.sonstiger_Unfall_UnfallfolgenFieldSpecified = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUStationaerer_Aufenthalt Stationaerer_Aufenthalt {
            get {
                return this.stationaerer_AufenthaltField;
            }
            set {
                this.stationaerer_AufenthaltField = value;
            }
        }
        
        public Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsart Bescheinigungsart {
            get {
                return this.bescheinigungsartField;
            }
            set {
                this.bescheinigungsartField = value;
            }
        }
    }
}
