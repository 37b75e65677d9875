namespace eAU_2_0
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnis
    {
        public string Response_ID { set; get; }
        [System.Xml.Serialization.XmlElementAttribute("Fehlermeldungen", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen))] [System.Xml.Serialization.XmlElementAttribute("Weiterleitungsbestaetigung", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung))] public object Item { set; get; }
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")] public string Versionsnummer { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen
    {
        [System.Xml.Serialization.XmlElementAttribute("Dateifehler", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler))] [System.Xml.Serialization.XmlElementAttribute("Datensatzabweisung", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung))] [System.Xml.Serialization.XmlElementAttribute("Parser_Fehler", typeof(SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler))] public object Item { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler : Dateifehler_Ctp
    {
    }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "SV-Basis://XMLSchema/1.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Dateifehler_Ctp
    {
        public string Dateifolgenummer_Original { set; get; }
        public Fehler_Ctp Fehler { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "SV-Basis://XMLSchema/1.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Fehler_Ctp
    {
        public string Code { set; get; }
        public string Text { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung
    {
        public string Dateifolgenummer_Original { set; get; }
        [System.Xml.Serialization.XmlElementAttribute("Kernpruefung")] public SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefung[] Kernpruefung { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefung
    {
        public string Datensatz_ID { set; get; }
        [System.Xml.Serialization.XmlElementAttribute("Fehlercode")] public SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefungFehlercode[] Fehlercode { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefungFehlercode
    {
        public string Fehlernummer { set; get; }
        public string Fehlertext { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler : Parserfehler_Ctp
    {
    }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "SV-Basis://XMLSchema/1.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Parserfehler_Ctp
    {
        public string Fehlertext { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung
    {
        public string Dateifolgenummer_Original { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SVTOAGSendungs_BodyVerfahren
    {
        [System.Xml.Serialization.XmlElementAttribute("Rueckmeldung_eAU_KK", Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] public Rueckmeldung_eAU_KK[] Rueckmeldung_eAU_KK { set; get; }
    }
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0", IsNullable = false)] [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KK
    {

        public Rueckmeldung_eAU_KK()
        {
            this.Versionsnummer = "2.0.0";
        }

        public SteuerungsdatenKKType SteuerungsdatenKK { set; get; }

        public Rueckmeldung_eAU_KKArt_der_Meldung Art_der_Meldung { set; get; }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")] public string Versionsnummer { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.gkv-datenaustausch.de/Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class SteuerungsdatenKKType
    {
        public string Absendernummer { set; get; }
        public string Empfaengernummer { set; get; }
        public System.DateTime Datum_Erstellung { set; get; }
        public string Prod_ID { set; get; }
        public string Mod_ID { set; get; }
        public string Datensatz_ID { set; get; }
        public string Aktenzeichen_Verursacher { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KKArt_der_Meldung
    {
        [System.Xml.Serialization.XmlElementAttribute("Rueckmeldung", typeof(Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung))] [System.Xml.Serialization.XmlElementAttribute("Stornierung", typeof(StornierungType))] public object Item { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung
    {
        public string Betriebsnummer_Verursacher { set; get; }
        public string Referenz_ID { set; get; }
        public AnsprechpartnerType Ansprechpartner { set; get; }
        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_Arbeitnehmer Angaben_Arbeitnehmer { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_Arbeitnehmer
    {
        public Angaben_Name_Ctp eAU_Grundangabe_Name { set; get; }
        public string VSNR { set; get; }
        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_Nachweis Angaben_zum_Nachweis { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_Nachweis
    {
        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung Kennzeichen_der_Rueckmeldung { set; get; }
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")] public System.DateTime Abwesenheit_ab_AG { set; get; }
        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_Nachweis Weitere_Angaben_zum_Nachweis { set; get; }
        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AU Angaben_zur_AU { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_Nachweis
    {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")] public System.DateTime Nachweis_seit { set; get; }

        [System.Xml.Serialization.XmlIgnoreAttribute()] public bool Nachweis_seitSpecified { set; get; }

        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_NachweisNachweis_bis Nachweis_bis { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_NachweisNachweis_bis
    {
        [System.Xml.Serialization.XmlElementAttribute("Tatsaechlich_Nachweis_bis", typeof(System.DateTime), DataType = "date")] [System.Xml.Serialization.XmlElementAttribute("Voraussichtlich_Nachweis_bis", typeof(System.DateTime), DataType = "date")] [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")] public System.DateTime Item { set; get; }
        [System.Xml.Serialization.XmlIgnoreAttribute()] public ItemChoiceType ItemElementName { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AU
    {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")] public System.DateTime Festgestellt_am { set; get; }

        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUArbeitsunfall Arbeitsunfall { set; get; }

        [System.Xml.Serialization.XmlIgnoreAttribute()] public bool ArbeitsunfallSpecified { set; get; }

        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUD_Arzt_zugewiesen D_Arzt_zugewiesen { set; get; }

        [System.Xml.Serialization.XmlIgnoreAttribute()] public bool D_Arzt_zugewiesenSpecified { set; get; }

        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUSonstiger_Unfall_Unfallfolgen Sonstiger_Unfall_Unfallfolgen { set; get; }

        [System.Xml.Serialization.XmlIgnoreAttribute()] public bool Sonstiger_Unfall_UnfallfolgenSpecified { set; get; }

        public Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUNachweisart Nachweisart { set; get; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/2.0")] [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_AGTOSV_EAU/2.0", IsNullable = false)] [System.Serializable()] [System.ComponentModel.DesignerCategoryAttribute("code")] [System.Diagnostics.DebuggerStepThroughAttribute()] [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")] public class AGTOSV
    {
        public AGTOSVSendungHeaderAGTOSV SendungHeaderAGTOSV { set; get; }
        [System.Xml.Serialization.XmlArrayItemAttribute("Anforderung_eAU_AG", Namespace = "http://www.gkv-datenaustausch.de/XMLSchema/Anforderung_eAU_AG/2.0", IsNullable = false)] public Anforderung_eAU_AG[] Sendungs_Body { set; get; }
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")] public string Versionsnummer { set; get; }
    }
}
