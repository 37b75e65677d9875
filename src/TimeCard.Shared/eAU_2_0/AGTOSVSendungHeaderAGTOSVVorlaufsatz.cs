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
    public partial class AGTOSVSendungHeaderAGTOSVVorlaufsatz {
        
        private AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal verfahrensmerkmalField;
        
        private string absendernummerField;
        
        private string empfaengernummerField;
        
        private System.DateTime datum_ErstellungField;
        
        private string dateifolgenummerField;
        
        public AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal Verfahrensmerkmal {
            get {
                return this.verfahrensmerkmalField;
            }
            set {
                this.verfahrensmerkmalField = value;
            }
        }
        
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
        
        public string Datum_Erstellung {
            get {
                return this.datum_ErstellungField.ToString("yyyy-MM-ddTHH:mm:ss");
            }
            set {
                this.datum_ErstellungField = System.DateTime.Parse(value);
            }
        }
        
        public string Dateifolgenummer {
            get {
                return this.dateifolgenummerField;
            }
            set {
                this.dateifolgenummerField = value;
            }
        }
    }
}
