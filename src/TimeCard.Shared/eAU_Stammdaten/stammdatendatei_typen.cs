// The types of the Stammdatendatei 3.0 that stammdatendatei_99999999_YYYYMMDD.cs names but does not hold, in the
// layout of xsd.exe's output beside them. Nothing reads their content yet, so they carry no members.
namespace eAU_Stammdaten {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class Anschrift_Ctp {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiUnfallversicherungStammdaten_UV_Traeger {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-spitzenverband.de/Stammdatendatei/3.0")]
    public partial class StammdatendateiUnfallversicherungVollarbeiterrichtwert {
    }
}
