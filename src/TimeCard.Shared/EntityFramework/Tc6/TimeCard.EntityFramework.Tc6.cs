/*
 * Plain data classes made only of public auto-properties, with no constructors, methods or
 * validation, so whatever fills or reads them does all conversion and checking. Every class opens
 * with an int property named PK_ plus its own class name. Many also carry int properties prefixed
 * KEY_ whose suffix matches another class's PK_ name, and since there are no navigation
 * properties, related rows are joined only by matching numbers. Unset members take the language
 * defaults: 0 for int, false for bool, DateTime.MinValue for DateTime and null for string and
 * byte[]. Only members declared int?, bool? or DateTime? let null stand apart from such a default.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    /// <summary>
    /// Every member but the two ints is a byte[] with no conversion here, so the code writing a
    /// KONTAKT and the code reading it must agree on how the bytes are produced and turned back
    /// into values. KEY_PERSON_EX shares its suffix with PERSON_EX.PK_PERSON_EX, and an unset
    /// instance carries 0 there.
    /// </summary>
    public class KONTAKT
    {
        public int PK_KONTAKT { get ; set ; }
        public int KEY_PERSON_EX { get ; set ; }
        public byte[] Strasse { get ; set ; }
        public byte[] Hausnummer { get ; set ; }
        public byte[] Anschriftzusatz { get ; set ; }
        public byte[] PLZ { get ; set ; }
        public byte[] Ort { get ; set ; }
        public byte[] Land { get ; set ; }
        public byte[] EMail { get ; set ; }
        public byte[] Telefon { get ; set ; }
        public byte[] Fax { get ; set ; }
        public byte[] Mobil { get ; set ; }
        /// <summary>
        /// Flag is a byte[], unlike the int FLAG members of OFFLINEKEY, PERMISSION and
        /// PERMISSIONGROUP, so values cannot be copied between them without a conversion.
        /// </summary>
        public byte[] Flag { get ; set ; }
    }

    /// <summary>
    /// Two-member shape: an int key plus one text member, the same shape POSITION has.
    /// </summary>
    public class KOSTENSTELLE
    {
        public int PK_KOSTENSTELLE { get ; set ; }
        public string Bezeichnung { get ; set ; }
    }

    /// <summary>
    /// Both strings are unconstrained here; the class sets no length or format rule on either.
    /// </summary>
    public class LOCALE
    {
        public int PK_LOCALE { get ; set ; }
        public string ISONAME { get ; set ; }
        public string TEXTNAME { get ; set ; }
    }

    public class MAANTRAGINFO
    {
        public int PK_MAANTRAGINFO { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public int KEY_BENUTZER { get ; set ; }
        public int ART { get ; set ; }
        public string EMAIL { get ; set ; }
    }

    /// <summary>
    /// ERSTELLZEIT and STATUSZEIT are non-nullable, so a status time that was never assigned reads
    /// DateTime.MinValue rather than null.
    /// </summary>
    public class MELDUNG
    {
        public int PK_MELDUNG { get ; set ; }
        public System.DateTime ERSTELLZEIT { get ; set ; }
        public string TEXT { get ; set ; }
        public int TYP { get ; set ; }
        public int STATUS { get ; set ; }
        public System.DateTime STATUSZEIT { get ; set ; }
        public int KEY_PERSON { get ; set ; }
    }

    /// <summary>
    /// KEY_PERSON carries a value matching PERSON.PK_PERSON by name, and KEY_ABTEILUNG,
    /// KEY_AZPROFILOPTIONAL and KEY_SCHICHTERKPROFIL are plain ints that read 0 until assigned.
    /// </summary>
    public class MITARBEITER
    {
        public int PK_MITARBEITER { get ; set ; }
        public int KEY_PERSON { get ; set ; }
        public int PERSONALNUMMER { get ; set ; }
        public string TERMINALTEXT { get ; set ; }
        public int KEY_ABTEILUNG { get ; set ; }
        public System.DateTime ERFASSUNGSBEGIN { get ; set ; }
        public System.DateTime EINTRITT { get ; set ; }
        /// <summary>
        /// AUSTRITT cannot be null, so an instance without an assigned value holds
        /// DateTime.MinValue, and checks for "not set" must compare against that.
        /// </summary>
        public System.DateTime AUSTRITT { get ; set ; }
        public int URLAUBSTYP { get ; set ; }
        public int MONATSBEGINN { get ; set ; }
        public int KEY_AZPROFILOPTIONAL { get ; set ; }
        public bool SENDTERM { get ; set ; }
        /// <summary>
        /// KARENZABZIEHENE and KARENZABZIEHENNE below are two independent bool members whose names
        /// differ by one letter; setting one leaves the other unchanged.
        /// </summary>
        public bool KARENZABZIEHENE { get ; set ; }
        public bool SCHICHTARBEIT { get ; set ; }
        public int KEY_SCHICHTERKPROFIL { get ; set ; }
        public bool DURCHGEHEND { get ; set ; }
        public bool AKTIV { get ; set ; }
        public bool KARENZABZIEHENNE { get ; set ; }
        /// <summary>
        /// On a fresh instance KEY_MAVORGESTZTE reads 0 while KEY_ZWEITERMAVORGESTZTE and
        /// KEY_ZZPROFILOPTIONAL read null, so only the nullable two can show "no value" as null.
        /// </summary>
        public int KEY_MAVORGESTZTE { get ; set ; }
        public int? KEY_ZWEITERMAVORGESTZTE { get ; set ; }
        public int? KEY_ZZPROFILOPTIONAL { get ; set ; }
        /// <summary>
        /// Id_Db_7 also appears on PERSON, PERSON_EX, PROJEKT, PROJEKT_BUCHUNG and TAETIGKEIT, each
        /// a non-nullable int reading 0 until assigned.
        /// </summary>
        public int Id_Db_7 { get ; set ; }
    }

    /// <summary>
    /// Several rows can share one KEY_MITARBEITER and differ by VONDATUM. Limits come in pairs with
    /// a bool, MAXSTUNDEN with MAXSTAKTIV and MINSTUNDEN with MINSTAKTIV, and the class keeps no
    /// rule that MINSTUNDEN stays at or below MAXSTUNDEN.
    /// </summary>
    public class MITARBEITERPROFILE
    {
        public int PK_MITARBEITERPROFILE { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public int KEY_AZPROFIL { get ; set ; }
        public System.DateTime VONDATUM { get ; set ; }
        public int MAXSTUNDEN { get ; set ; }
        public int KARENZ { get ; set ; }
        public bool MAXSTAKTIV { get ; set ; }
        public int MINSTUNDEN { get ; set ; }
        public int KARENZKONTOLIMIT { get ; set ; }
        public bool MINSTAKTIV { get ; set ; }
        public int GZ3LIMITSTUNDEN { get ; set ; }
        public int GZ3LIMITTYP { get ; set ; }
    }

    /// <summary>
    /// One row per KEY_MITARBEITER and MONATSDATUM, with every amount an int whose unit is not
    /// fixed here. BERECHNEN and FIXIERT are separate bools that the class never relates.
    /// </summary>
    public class MONATSSALDO
    {
        public int PK_MONATSSALDO { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public System.DateTime MONATSDATUM { get ; set ; }
        public int ISTZEIT { get ; set ; }
        public int SOLLZEIT { get ; set ; }
        public int PAUSENZEIT { get ; set ; }
        public int ANWESENDZEIT { get ; set ; }
        public int ABWESENDZEIT { get ; set ; }
        public int GLEITZEIT { get ; set ; }
        public int URLAUB { get ; set ; }
        public int STATUS { get ; set ; }
        public int URLAUBALT { get ; set ; }
        public int GLEITZEITALT { get ; set ; }
        public bool BERECHNEN { get ; set ; }
        public int RESTURLAUB { get ; set ; }
        public int GLEITZEITBEWERTET { get ; set ; }
        public int KARENZDIFFERENZ { get ; set ; }
        public int GLEITZEITZWEI { get ; set ; }
        public bool FIXIERT { get ; set ; }
        public int KARENZKONTO { get ; set ; }
        /// <summary>
        /// The three nullable members let "never changed" be told apart from a real value:
        /// AENDERUNGURLAUB null means unset, while 0 is a stored zero.
        /// </summary>
        public System.DateTime? AENDERUNGSDATUMURLAUB { get ; set ; }
        public System.DateTime? AENDERUNGSDATUMMONATSSALDO { get ; set ; }
        public int? AENDERUNGURLAUB { get ; set ; }
        public int GLEITZEITDREI { get ; set ; }
        /// <summary>
        /// Id_GZ_Db_7 and Id_UR_Db_7 are two separate ints, each 0 until assigned.
        /// </summary>
        public int Id_GZ_Db_7 { get ; set ; }
        public int Id_UR_Db_7 { get ; set ; }
    }

    /// <summary>
    /// Same shape as STUNDENSAETZE: a KEY_MITARBEITER, a VONDATUM and one int value. Nothing here
    /// stops two rows sharing a date.
    /// </summary>
    public class MONATSSOLL
    {
        public int PK_MONATSSOLL { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public System.DateTime VONDATUM { get ; set ; }
        public int SOLLWERT { get ; set ; }
    }

    /// <summary>
    /// Each int amount sits beside a string with a matching prefix, for example GLEITZEITUEBERTRAG
    /// with GZUEBERTRAGSGRUND and KARENZKONTOUEBERTRAG with KKUEBERTRAGSGRUND. Setting only the
    /// amount leaves its string null.
    /// </summary>
    public class MONATSUEBERTRAG
    {
        public int PK_MONATSUEBERTRAG { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public System.DateTime MONATSDATUM { get ; set ; }
        public int GLEITZEITUEBERTRAG { get ; set ; }
        public string GZUEBERTRAGSGRUND { get ; set ; }
        public int URLAUBSUEBERTRAG { get ; set ; }
        public string URLAUBSGRUND { get ; set ; }
        public int GLEITZEITZWEIUEBERTRAG { get ; set ; }
        public string GZZWEIUEBERTRAGSGRUND { get ; set ; }
        public int KARENZKONTOUEBERTRAG { get ; set ; }
        public string KKUEBERTRAGSGRUND { get ; set ; }
        public int GLEITZEITDREIUEBERTRAG { get ; set ; }
        public string GZDREIUEBERTRAGSGRUND { get ; set ; }
        /// <summary>
        /// GLEITZEITDREIUEBERTRAG, its MANUELL and its BERECHNET variant are three independent
        /// ints; the class does not derive any one from the others.
        /// </summary>
        public int GLEITZEITDREIUEBERTRAGMANUELL { get ; set ; }
        public int GLEITZEITDREIUEBERTRAGBERECHNET { get ; set ; }
    }

    /// <summary>
    /// KEYGENID and KEYGENLAST are plain ints with no range rule, and ZULETZTSYNCH is non-nullable,
    /// so an instance never synchronised reads DateTime.MinValue.
    /// </summary>
    public class NIEDERLASSUNG
    {
        public int PK_NIEDERLASSUNG { get ; set ; }
        public string ID { get ; set ; }
        public string BEZEICHNUNG { get ; set ; }
        public string BESCHREIBUNG { get ; set ; }
        public string HOST { get ; set ; }
        /// <summary>
        /// KOSTENSTELLE here is a string, while the KOSTENSTELLE class keys on an int, so matching
        /// the two needs a conversion.
        /// </summary>
        public string KOSTENSTELLE { get ; set ; }
        public bool AKTIV { get ; set ; }
        public int KEYGENID { get ; set ; }
        public int KEYGENLAST { get ; set ; }
        public System.DateTime ZULETZTSYNCH { get ; set ; }
    }

    /// <summary>
    /// KEY_ZUWEISUNG is a bare int stored beside the int ZUWEISUNGSTYP; nothing in the class limits
    /// which values either holds.
    /// </summary>
    public class NIEDERLASSUNGSZUWEISUNG
    {
        public int PK_NIEDERLASSUNGSZUWEISUNG { get ; set ; }
        public int KEY_NIEDERLASSUNG { get ; set ; }
        public int KEY_ZUWEISUNG { get ; set ; }
        public int ZUWEISUNGSTYP { get ; set ; }
    }

    /// <summary>
    /// ACCESSKEY is an int and ACTIVATED is a non-nullable DateTime, so an unactivated entry reads
    /// DateTime.MinValue.
    /// </summary>
    public class OFFLINEKEY
    {
        public int PK_OFFLINEKEY { get ; set ; }
        public int KEY_DEVICE { get ; set ; }
        public int ACCESSKEY { get ; set ; }
        public string NAME { get ; set ; }
        public System.DateTime ACTIVATED { get ; set ; }
        public int FLAG { get ; set ; }
    }

    /// <summary>
    /// Apart from the key, only WECHSEL is numeric; LICKEY, MAC and VERSION are free strings with
    /// no format enforced here.
    /// </summary>
    public class PCTERMLIC
    {
        public int PK_PCTERMLIC { get ; set ; }
        public string LICKEY { get ; set ; }
        public string MAC { get ; set ; }
        public string VERSION { get ; set ; }
        public int WECHSEL { get ; set ; }
    }

    /// <summary>
    /// The date range and time range are four separate DateTime members, and the class requires
    /// neither start to precede its end. WEEKDAYMASK, ITERATION and HOLIDAY are ints whose allowed
    /// values are not limited here.
    /// </summary>
    public class PERMISSION
    {
        public int PK_PERMISSION { get ; set ; }
        public string NAME { get ; set ; }
        public string DESCRIPTION { get ; set ; }
        public int SERIALNO { get ; set ; }
        public System.DateTime DATESTART { get ; set ; }
        public System.DateTime DATEEND { get ; set ; }
        public System.DateTime TIMESTART { get ; set ; }
        public System.DateTime TIMEEND { get ; set ; }
        public int ITERATION { get ; set ; }
        public int WEEKDAYMASK { get ; set ; }
        public bool ALLOWED { get ; set ; }
        public int FLAG { get ; set ; }
        public int HOLIDAY { get ; set ; }
    }

    public class PERMISSIONGROUP
    {
        public int PK_PERMISSIONGROUP { get ; set ; }
        public string NAME { get ; set ; }
        public string DESCRIPTION { get ; set ; }
        public int FLAG { get ; set ; }
    }

    /// <summary>
    /// A link row of two KEY_ ints whose suffixes match PERMISSIONGROUP and PERMISSION. Nothing
    /// here prevents the same pair appearing twice.
    /// </summary>
    public class PERMISSIONGROUPPROFILE
    {
        public int PK_PERMISSIONGROUPPROFILE { get ; set ; }
        public int KEY_PERMISSIONGROUP { get ; set ; }
        public int KEY_PERMISSION { get ; set ; }
    }

    public class PERSON
    {
        public int PK_PERSON { get ; set ; }
        public string VORNAME { get ; set ; }
        public string ZUNAME { get ; set ; }
        public int AUSWEISNUMMER { get ; set ; }
        public System.DateTime GEBURTSTAG { get ; set ; }
        /// <summary>
        /// GEBURTSTAG cannot be null, so GEBURTSTAGGESETZT is a separate flag beside it. The class
        /// does not keep them in step, for example assigning GEBURTSTAG leaves the flag false.
        /// </summary>
        public bool GEBURTSTAGGESETZT { get ; set ; }
        public string BEMERKUNG { get ; set ; }
        /// <summary>
        /// System.Nullable&lt;int&gt; is the same type as int?, so null here means no value was
        /// given.
        /// </summary>
        public System.Nullable<int> GESCHLECHT { get ; set ; }
        public string TITEL { get ; set ; }
        public string GEBURTSNAME { get ; set ; }
        public string VORSATZWORT { get ; set ; }
        public string NAMENZUSATZ { get ; set ; }
        public string BILD { get ; set ; }
        public int Id_Db_7 { get ; set ; }
    }

    /// <summary>
    /// Like KONTAKT, the detail members are byte[] with no conversion here. Geburtstag is raw
    /// bytes, unlike the DateTime GEBURTSTAG on PERSON. KEY_PERSON matches PERSON.PK_PERSON by
    /// name.
    /// </summary>
    public class PERSON_EX
    {
        public int PK_PERSON_EX { get ; set ; }
        public int KEY_PERSON { get ; set ; }
        public byte[] Personalnummer { get ; set ; }
        public byte[] IdNo { get ; set ; }
        public byte[] eTIN { get ; set ; }
        public byte[] VersNo { get ; set ; }
        public byte[] EurVersNo { get ; set ; }
        public byte[] Geburtstag { get ; set ; }
        public byte[] Geburtsort { get ; set ; }
        public byte[] Geburtsland { get ; set ; }
        public byte[] Nationalität { get ; set ; }
        public byte[] Konfession { get ; set ; }
        public byte[] Familienstand { get ; set ; }
        public byte[] StandSeit { get ; set ; }
        /// <summary>
        /// Active is bool?, so it has three states: null, true and false.
        /// </summary>
        public bool? Active { get ; set ; }
        public int Id_Db_7 { get ; set ; }
    }

    public class POSITION
    {
        public int PK_POSITION { get ; set ; }
        public string Bezeichnung { get ; set ; }
    }

    /// <summary>
    /// Every instance carries all typed value slots at once, and unused ones stay at their
    /// defaults. TYPE is an int the class never checks against which slot holds the value.
    /// FLOATVALUE is single precision, keeping about seven significant digits.
    /// </summary>
    public class PREFERENCES
    {
        public int PK_PREFERENCES { get ; set ; }
        public string PKEY { get ; set ; }
        public int TYPE { get ; set ; }
        public string STRINGVALUE { get ; set ; }
        public int INTVALUE { get ; set ; }
        public float FLOATVALUE { get ; set ; }
        public System.DateTime DATEVALUE { get ; set ; }
        public System.DateTime TIMESTAMPVALUE { get ; set ; }
        public bool BOOLEANVALUE { get ; set ; }
    }

    /// <summary>
    /// All members after the key are strings with no format rule here.
    /// </summary>
    public class PRODUKTREGISTRIERUNG
    {
        public int PK_PRODUKTREGISTRIERUNG { get ; set ; }
        public string VORNAME { get ; set ; }
        public string NACHNAME { get ; set ; }
        public string EMAIL { get ; set ; }
        public string FIRMA { get ; set ; }
        public string AKTIVIERUNGSCODE { get ; set ; }
    }

    /// <summary>
    /// AKTIV and DISABLED are independent bools, so both can be true at once. NewNumber is int?,
    /// letting null be told apart from a stored 0.
    /// </summary>
    public class PROJEKT
    {
        public int PK_PROJEKT { get ; set ; }
        public int PROJEKTNUMMER { get ; set ; }
        public string PROJEKTNAMEKURZ { get ; set ; }
        public string PROJEKTNAME { get ; set ; }
        public System.DateTime ERSTELLDATUM { get ; set ; }
        public bool AKTIV { get ; set ; }
        public bool DISABLED { get ; set ; }
        public int Id_Db_7 { get ; set ; }
        public int? NewNumber { get ; set ; }
        public string NewToken { get ; set ; }
    }

    /// <summary>
    /// A link row pairing KEY_PROJEKT with KEY_BONOBOX; duplicates are not prevented here.
    /// </summary>
    public class PROJEKTZUWEISUNG
    {
        public int PK_PROJEKTZUWEISUNG { get ; set ; }
        public int KEY_PROJEKT { get ; set ; }
        public int KEY_BONOBOX { get ; set ; }
    }

    /// <summary>
    /// All KEY_ members are non-nullable ints, so any left unset read 0 rather than null.
    /// KEY_MITARBEITER, KEY_PROJEKT, KEY_TAETIGKEIT and KEY_NIEDERLASSUNG share suffixes with PK_
    /// members of classes in this namespace.
    /// </summary>
    public class PROJEKT_BUCHUNG
    {
        public int PK_PROJEKT_BUCHUNG { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public int KEY_BUCHUNGSART { get ; set ; }
        public int KEY_AZKONTO { get ; set ; }
        public int KEY_AZPROFIL { get ; set ; }
        public int KEY_PROJEKT { get ; set ; }
        public System.DateTime BUCHUNGSZEIT { get ; set ; }
        public string BUCHUNGSTEXT { get ; set ; }
        public int STATUS { get ; set ; }
        public bool EXPORTIERT { get ; set ; }
        public bool TERMINAL { get ; set ; }
        public int KEY_TAETIGKEIT { get ; set ; }
        public int KEY_BONOBOX { get ; set ; }
        public int KEY_NIEDERLASSUNG { get ; set ; }
        public int Id_Db_7 { get ; set ; }
    }

    public class PROJEKT_BUCHUNGSART
    {
        public int PK_PROJEKT_BUCHUNGSART { get ; set ; }
        public string KURZNAME { get ; set ; }
        public string NAME { get ; set ; }
    }

    public class RGBEREICH
    {
        public int PK_RGBEREICH { get ; set ; }
        public string BEZEICHNUNG { get ; set ; }
        public bool ERWEITERBAR { get ; set ; }
    }

    public class RGDATENTYP
    {
        public int PK_RGDATENTYP { get ; set ; }
        public string BEZEICHNUNG { get ; set ; }
        public string VALUE { get ; set ; }
    }

    public class RGPROFIL
    {
        public int PK_RGPROFIL { get ; set ; }
        public string BEZEICHNUNG { get ; set ; }
        public bool PRESET { get ; set ; }
        public string VORLAGE { get ; set ; }
        public string BESCHREIBUNG { get ; set ; }
        public string DBNAME { get ; set ; }
    }

    /// <summary>
    /// Ties an RGPROFIL to an RGSPALTE by matching key names, and INDEX is a plain int with no
    /// uniqueness rule per profile.
    /// </summary>
    public class RGREGELN
    {
        public int PK_RGREGELN { get ; set ; }
        public int KEY_RGPROFIL { get ; set ; }
        public int KEY_RGSPALTE { get ; set ; }
        public int INDEX { get ; set ; }
    }

    /// <summary>
    /// Links to RGDATENTYP and RGBEREICH by name and offers four value slots, two DateTime, one int
    /// and one string, all present on every instance.
    /// </summary>
    public class RGSPALTE
    {
        public int PK_RGSPALTE { get ; set ; }
        public string BEZEICHNUNG { get ; set ; }
        public int KEY_RGDATENTYP { get ; set ; }
        public int KEY_RGBEREICH { get ; set ; }
        public System.DateTime TIMEVALUE1 { get ; set ; }
        public System.DateTime TIMEVALUE2 { get ; set ; }
        public int INTVALUE { get ; set ; }
        public string STRVALUE { get ; set ; }
    }

    public class SCHICHTERKPROFIL
    {
        public int PK_SCHICHTERKPROFIL { get ; set ; }
        public string NAME { get ; set ; }
    }

    /// <summary>
    /// VONZEIT and BISZEIT are full DateTime values, and the class sets no rule that one precedes
    /// the other.
    /// </summary>
    public class SCHICHTERKZEIT
    {
        public int PK_SCHICHTERKZEIT { get ; set ; }
        public int KEY_SCHICHTERKPROFIL { get ; set ; }
        public int KEY_AZPROFIL { get ; set ; }
        public System.DateTime VONZEIT { get ; set ; }
        public System.DateTime BISZEIT { get ; set ; }
    }

    public class SCHICHTPLANUNGPROFIL
    {
        public int PK_SCHICHTPLANUNGPROFIL { get ; set ; }
        public string NAME { get ; set ; }
        public int KEY_ABTEILUNG { get ; set ; }
        public int SORTID { get ; set ; }
        public bool INVERWENDUNG { get ; set ; }
    }

    /// <summary>
    /// Seven KEY_AZPROFIL members, each suffixed with a different day name, plus NUMMERWOCHE and
    /// WOCHEAKTIV. A fresh instance has all seven at 0.
    /// </summary>
    public class SCHICHTPLANUNGWOCHEN
    {
        public int PK_SCHICHTPLANUNGWOCHEN { get ; set ; }
        public int KEY_SCHICHTPLANUNGPROFIL { get ; set ; }
        public int KEY_AZPROFILMONTAG { get ; set ; }
        public int KEY_AZPROFILDIENSTAG { get ; set ; }
        public int KEY_AZPROFILMITTWOCH { get ; set ; }
        public int KEY_AZPROFILDONNERSTAG { get ; set ; }
        public int KEY_AZPROFILFREITAG { get ; set ; }
        public int KEY_AZPROFILSAMSTAG { get ; set ; }
        public int KEY_AZPROFILSONNTAG { get ; set ; }
        public bool WOCHEAKTIV { get ; set ; }
        public int NUMMERWOCHE { get ; set ; }
        public int KEY_UVW { get ; set ; }
    }

    /// <summary>
    /// WERT is an int, so any fractional rate must be scaled by the code that reads or writes it.
    /// </summary>
    public class STUNDENSAETZE
    {
        public int PK_STUNDENSAETZE { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public System.DateTime VONDATUM { get ; set ; }
        public int WERT { get ; set ; }
    }

    /// <summary>
    /// AKTIV and DISABLED are independent, and NewNumber is int?, the same pattern as PROJEKT.
    /// </summary>
    public class TAETIGKEIT
    {
        public int PK_TAETIGKEIT { get ; set ; }
        public int NUMMER { get ; set ; }
        public string NAME { get ; set ; }
        public bool AKTIV { get ; set ; }
        public bool DISABLED { get ; set ; }
        public int Id_Db_7 { get ; set ; }
        public int? NewNumber { get ; set ; }
    }

    /// <summary>
    /// INFOTYP is an int stored beside both INTVALUE and TIMEVALUE, and every instance carries both
    /// slots whatever its type.
    /// </summary>
    public class TAGESINFO
    {
        public int PK_TAGESINFO { get ; set ; }
        public int KEY_MITARBEITER { get ; set ; }
        public int KEY_NIEDERLASSUNG { get ; set ; }
        public int INFOTYP { get ; set ; }
        public int INTVALUE { get ; set ; }
        public System.DateTime TIMEVALUE { get ; set ; }
    }
}
