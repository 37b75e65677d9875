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
}
