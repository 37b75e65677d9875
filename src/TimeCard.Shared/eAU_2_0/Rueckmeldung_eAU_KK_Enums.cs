// The eAU 2.0 enumerations of the insurer's reply (marks, kind of proof, choice of the end date), in the layout of xsd.exe's output beside it; written from the request generator,
// the reply reader and the test console (EAURequestGenV2, EAUResponseReaderV2, TestkonsoleController), the schema files
// themselves are not in the repository.
namespace eAU_2_0 {
    using System.Xml.Serialization;
    
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.4084.0.
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")]
    public enum Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Item4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5")]
        Item5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("6")]
        Item6,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("7")]
        Item7,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("8")]
        Item8,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("9")]
        Item9,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")]
    public enum Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUArbeitsunfall {
        
        /// <remarks/>
        J,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")]
    public enum Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUD_Arzt_zugewiesen {
        
        /// <remarks/>
        J,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")]
    public enum Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUSonstiger_Unfall_Unfallfolgen {
        
        /// <remarks/>
        J,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0")]
    public enum Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUNachweisart {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-datenaustausch.de/XMLSchema/Rueckmeldung_eAU_KK/2.0", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        Tatsaechlich_Nachweis_bis,
        
        /// <remarks/>
        Voraussichtlich_Nachweis_bis,
    }
}
