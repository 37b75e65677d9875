/*
 * Maps an XML document whose root element is Beitragssatzdatei onto plain objects for
 * System.Xml.Serialization.XmlSerializer. The root holds one HDR block, one REG block and arrays
 * of EBS, ADR, UME, KIBS and DAV entries. Each ADR entry nests its own lists of addresses, bank
 * data, DFUE, IK and DAV_IK entries. Every class shown here is only private fields behind get/set
 * properties, so reading or writing a file is one Deserialize or Serialize call on the root type,
 * with no shared state and no required call order. The serialization attributes alone decide the
 * XML shape: element or attribute, date or time formatting, and which optional values are written.
 */
namespace eAU_Manager.Beitragssatzdatei
{
/// <summary>
/// Root element of the file, in the schema's target namespace; IsNullable=false means a null root
/// is never written as xsi:nil. Each array property marked XmlElement becomes a run of repeated
/// sibling elements with no wrapper element, so a null array writes nothing, and reading a file
/// that lacks that element leaves the array null rather than empty.
/// </summary>
[System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.Xml.Serialization.XmlRoot(Namespace="http://www.gkv-ag.de/beitragssatz", IsNullable=false)]
[System.ComponentModel.DesignerCategory("code")]
[System.SerializableAttribute()]
public class Beitragssatzdatei {
    
    private BeitragssatzdateiHDR hDRField;
    private BeitragssatzdateiEBS[] eBSField;
    private BeitragssatzdateiREG rEGField;
    private BeitragssatzdateiADR[] aDRField;
    private BeitragssatzdateiUME[] uMEField;
    private BeitragssatzdateiKIBS[] kIBSField;
    private BeitragssatzdateiDAV[] dAVField;
    private string logische_versionField;
    
    /// <summary>
    /// HDR and REG carry no XmlElement attribute, so each maps to a single child element named
    /// after the property; if that element is missing in the file, the property stays null.
    /// </summary>
    public BeitragssatzdateiHDR HDR {
        get {
            return this.hDRField;
        }
        set {
            this.hDRField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("EBS")]
    public BeitragssatzdateiEBS[] EBS {
        get {
            return this.eBSField;
        }
        set {
            this.eBSField = value;
        }
    }
    
    public BeitragssatzdateiREG REG {
        get {
            return this.rEGField;
        }
        set {
            this.rEGField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("ADR")]
    public BeitragssatzdateiADR[] ADR {
        get {
            return this.aDRField;
        }
        set {
            this.aDRField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("UME")]
    public BeitragssatzdateiUME[] UME {
        get {
            return this.uMEField;
        }
        set {
            this.uMEField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("KIBS")]
    public BeitragssatzdateiKIBS[] KIBS {
        get {
            return this.kIBSField;
        }
        set {
            this.kIBSField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DAV")]
    public BeitragssatzdateiDAV[] DAV {
        get {
            return this.dAVField;
        }
        set {
            this.dAVField = value;
        }
    }
    
    /// <summary>
    /// logische_version is written as an attribute of the root element, not as a child; when it is
    /// null, the attribute is left out on writing.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string logische_version {
        get {
            return this.logische_versionField;
        }
        set {
            this.logische_versionField = value;
        }
    }
}

/// <summary>
/// Header block with the creator text, the nested XML_Datei description and the XSD file name, all
/// plain child elements; any of them left null is simply not written.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiHDR {
    
    private string erstellerField;
    
    private BeitragssatzdateiHDRXML_Datei xML_DateiField;
    
    private string dateiname_XSDField;
    
    public string Ersteller {
        get {
            return this.erstellerField;
        }
        set {
            this.erstellerField = value;
        }
    }
    
    public BeitragssatzdateiHDRXML_Datei XML_Datei {
        get {
            return this.xML_DateiField;
        }
        set {
            this.xML_DateiField = value;
        }
    }
    
    public string Dateiname_XSD {
        get {
            return this.dateiname_XSDField;
        }
        set {
            this.dateiname_XSDField = value;
        }
    }
}

/// <summary>
/// Describes the data file itself: its name plus creation date and time, held in two separate
/// DateTime values.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiHDRXML_Datei {
    
    private string dateinameField;
    
    private System.DateTime datumField;
    
    private System.DateTime uhrzeitField;
    
    public string Dateiname {
        get {
            return this.dateinameField;
        }
        set {
            this.dateinameField = value;
        }
    }
    
    /// <summary>
    /// DataType date writes only the calendar part as yyyy-MM-dd, so any time of day stored in
    /// Datum is dropped on serialization.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
    public System.DateTime Datum {
        get {
            return this.datumField;
        }
        set {
            this.datumField = value;
        }
    }
    
    /// <summary>
    /// DataType time writes only the time of day and drops the date part, so one full instant only
    /// exists by combining Datum and Uhrzeit.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(DataType="time")]
    public System.DateTime Uhrzeit {
        get {
            return this.uhrzeitField;
        }
        set {
            this.uhrzeitField = value;
        }
    }
}

/// <summary>
/// One EBS entry. The four rate values are kept as strings exactly as they appear in the file, so
/// any arithmetic on them first needs parsing in the file's decimal format.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiEBS {
    
    private string allgemeinField;
    
    private string ermaessigtField;
    
    private string zusatzbeitragField;
    
    private string dZBANField;
    
    private System.DateTime gueltig_abField;
    
    private System.DateTime letzte_aenderungField;
    
    public string Allgemein {
        get {
            return this.allgemeinField;
        }
        set {
            this.allgemeinField = value;
        }
    }
    
    public string Ermaessigt {
        get {
            return this.ermaessigtField;
        }
        set {
            this.ermaessigtField = value;
        }
    }
    
    public string Zusatzbeitrag {
        get {
            return this.zusatzbeitragField;
        }
        set {
            this.zusatzbeitragField = value;
        }
    }
    
    public string DZBAN {
        get {
            return this.dZBANField;
        }
        set {
            this.dZBANField = value;
        }
    }
    
    /// <summary>
    /// gueltig_ab and letzte_aenderung are non-nullable date attributes with no Specified partner.
    /// They are always written, and a file lacking them deserializes to DateTime.MinValue.
    /// </summary>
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

/// <summary>
/// REG carries a single Bezugsgroesse text value plus the same pair of always-written date
/// attributes as EBS.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiREG {
    
    private string bezugsgroesseField;
    
    private System.DateTime gueltig_abField;
    
    private System.DateTime letzte_aenderungField;
    
    public string Bezugsgroesse {
        get {
            return this.bezugsgroesseField;
        }
        set {
            this.bezugsgroesseField = value;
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

/// <summary>
/// One ADR entry. Names, address lists, web address, bank data and transfer data are child
/// elements, while bn, kassenart, nachfolge_bn and the dates are attributes on the ADR element
/// itself.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADR {
    
    private string kurzbezeichnungField;
    
    private string name1Field;
    
    private string name2Field;
    
    private string name3Field;
    
    private BeitragssatzdateiADRAnschrift[] anschriftField;
    
    private BeitragssatzdateiADRAnschrift_postalisch[] anschrift_postalischField;
    
    private string weburlField;
    
    private BeitragssatzdateiADRKontodaten[] kontodatenField;
    
    private BeitragssatzdateiADRDFUE[] dFUEField;
    
    private BeitragssatzdateiADRIK[] ikField;
    
    private BeitragssatzdateiADRDAV_IK[] dAV_IKField;
    
    private string glaeubiger_IDField;
    
    private uint bnField;
    
    private byte kassenartField;
    
    private System.DateTime gueltig_bisField;
    
    private bool gueltig_bisFieldSpecified;
    
    private uint nachfolge_bnField;
    
    private bool nachfolge_bnFieldSpecified;
    
    private System.DateTime letzte_aenderungField;
    
    private System.DateTime gueltig_abField;
    
    private bool gueltig_abFieldSpecified;

    public string Kurzbezeichnung {
        get {
            return this.kurzbezeichnungField;
        }
        set {
            this.kurzbezeichnungField = value;
        }
    }
    
    public string Name1 {
        get {
            return this.name1Field;
        }
        set {
            this.name1Field = value;
        }
    }
    
    public string Name2 {
        get {
            return this.name2Field;
        }
        set {
            this.name2Field = value;
        }
    }
    
    public string Name3 {
        get {
            return this.name3Field;
        }
        set {
            this.name3Field = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("Anschrift")]
    public BeitragssatzdateiADRAnschrift[] Anschrift {
        get {
            return this.anschriftField;
        }
        set {
            this.anschriftField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("Anschrift_postalisch")]
    public BeitragssatzdateiADRAnschrift_postalisch[] Anschrift_postalisch {
        get {
            return this.anschrift_postalischField;
        }
        set {
            this.anschrift_postalischField = value;
        }
    }
    
    public string Weburl {
        get {
            return this.weburlField;
        }
        set {
            this.weburlField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("Kontodaten")]
    public BeitragssatzdateiADRKontodaten[] Kontodaten {
        get {
            return this.kontodatenField;
        }
        set {
            this.kontodatenField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DFUE")]
    public BeitragssatzdateiADRDFUE[] DFUE {
        get {
            return this.dFUEField;
        }
        set {
            this.dFUEField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("IK")]
    public BeitragssatzdateiADRIK[] IK {
        get {
            return this.ikField;
        }
        set {
            this.ikField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DAV_IK")]
    public BeitragssatzdateiADRDAV_IK[] DAV_IK {
        get {
            return this.dAV_IKField;
        }
        set {
            this.dAV_IKField = value;
        }
    }
    
    public string Glaeubiger_ID {
        get {
            return this.glaeubiger_IDField;
        }
        set {
            this.glaeubiger_IDField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint bn {
        get {
            return this.bnField;
        }
        set {
            this.bnField = value;
        }
    }
    
    /// <summary>
    /// kassenart is a byte, so an attribute value above 255 or below 0 makes deserialization throw
    /// instead of truncating the value.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte kassenart {
        get {
            return this.kassenartField;
        }
        set {
            this.kassenartField = value;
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
    
    /// <summary>
    /// XmlSerializer pairs a bool named after a member plus Specified with that member. On reading,
    /// the flag is set true only when the gueltig_bis attribute is present; on writing, gueltig_bis
    /// is emitted only while the flag is true. Assigning gueltig_bis without also setting this flag
    /// therefore writes nothing, and XmlIgnore keeps the flag itself out of the XML.
    /// </summary>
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
    public uint nachfolge_bn {
        get {
            return this.nachfolge_bnField;
        }
        set {
            this.nachfolge_bnField = value;
        }
    }
    
    /// <summary>
    /// The same Specified rule applies to nachfolge_bn; a value of 0 and an absent attribute can
    /// only be told apart through this flag.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool nachfolge_bnSpecified {
        get {
            return this.nachfolge_bnFieldSpecified;
        }
        set {
            this.nachfolge_bnFieldSpecified = value;
        }
    }
    
    /// <summary>
    /// letzte_aenderung has no Specified partner, so unlike gueltig_ab and gueltig_bis it is always
    /// written, even when it was never set.
    /// </summary>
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
    
    /// <summary>
    /// Controls whether gueltig_ab is written and reports whether it was present, following the
    /// same rule as gueltig_bisSpecified.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool gueltig_abSpecified {
        get {
            return this.gueltig_abFieldSpecified;
        }
        set {
            this.gueltig_abFieldSpecified = value;
        }
    }
}

/// <summary>
/// Address entry whose PLZ is a string, so leading zeros and non-digit characters survive a round
/// trip unchanged; art is an attribute rather than a child element.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRAnschrift {
    
    private string postfachField;
    
    private string strasseField;
    
    private string pLZField;
    
    private string ortField;
    
    private string artField;
    
    public string Postfach {
        get {
            return this.postfachField;
        }
        set {
            this.postfachField = value;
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
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string art {
        get {
            return this.artField;
        }
        set {
            this.artField = value;
        }
    }
}

/// <summary>
/// Postal address variant whose PLZ is a uint. A value such as 01234 reads back as 1234 and is
/// written out as 1234, and a non-numeric PLZ makes deserialization throw.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRAnschrift_postalisch {
    
    private string postfachField;
    
    private string strasseField;
    
    private uint pLZField;
    
    private string ortField;
    
    private string artField;
    
    private string verfahrenField;
    
    public string Postfach {
        get {
            return this.postfachField;
        }
        set {
            this.postfachField = value;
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
    
    public uint PLZ {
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
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string art {
        get {
            return this.artField;
        }
        set {
            this.artField = value;
        }
    }
    
    /// <summary>
    /// verfahren is an extra attribute that only this postal variant carries.
    /// </summary>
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

/// <summary>
/// Bank data entry. IBAN and BIC are plain strings with no format check here, plus a date attribute
/// that is always written.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRKontodaten {
    
    private string iBANField;
    
    private string bICField;
    
    private System.DateTime letzte_aenderungField;
    
    public string IBAN {
        get {
            return this.iBANField;
        }
        set {
            this.iBANField = value;
        }
    }
    
    public string BIC {
        get {
            return this.bICField;
        }
        set {
            this.bICField = value;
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

/// <summary>
/// DFUE entry with two optional child elements, DAVBN and ASTBN, each reduced to a single bn
/// attribute. A null child is not written, and a missing child reads back as null.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRDFUE {
    
    private BeitragssatzdateiADRDFUEDAVBN dAVBNField;
    
    private BeitragssatzdateiADRDFUEASTBN aSTBNField;
    
    private System.DateTime letzte_aenderungField;
    
    private System.DateTime gueltig_abField;
    
    public BeitragssatzdateiADRDFUEDAVBN DAVBN {
        get {
            return this.dAVBNField;
        }
        set {
            this.dAVBNField = value;
        }
    }
    
    public BeitragssatzdateiADRDFUEASTBN ASTBN {
        get {
            return this.aSTBNField;
        }
        set {
            this.aSTBNField = value;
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

/// <summary>
/// DAVBN and ASTBN have the same shape but are separate classes, because each maps its own
/// anonymous element type. A missing bn attribute reads back as 0.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRDFUEDAVBN {
    
    private uint bnField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint bn {
        get {
            return this.bnField;
        }
        set {
            this.bnField = value;
        }
    }
}

/// <summary>
/// Distinct from the DAVBN type despite the identical layout, so code handling both needs to treat
/// them as different types.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRDFUEASTBN {
    
    private uint bnField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint bn {
        get {
            return this.bnField;
        }
        set {
            this.bnField = value;
        }
    }
}
}
