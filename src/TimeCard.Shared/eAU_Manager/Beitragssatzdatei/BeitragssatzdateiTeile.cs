namespace eAU_Manager.Beitragssatzdatei
{
// The parts of the contribution-rate file that Beitragssatzdatei.cs names but does not hold, in its layout.
// HealthInsuranceV2 reads only the header and the ADR entries, so these carry no members: their elements
// are read over and skipped.

/// <summary>
/// Umlage (contribution to the employer's expense compensation) entry of a health insurer.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiUME {
}

/// <summary>
/// Insolvency contribution rate entry.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiKIBS {
}

/// <summary>
/// Data acceptance office entry.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiDAV {
}

/// <summary>
/// Institution code (IK) of an ADR entry.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRIK {
}

/// <summary>
/// Institution code (IK) of the data acceptance office of an ADR entry.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.gkv-ag.de/beitragssatz")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BeitragssatzdateiADRDAV_IK {
}
}
