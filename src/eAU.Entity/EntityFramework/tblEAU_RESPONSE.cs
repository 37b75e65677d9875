/*
 * Stores one incoming response record flat in a single row, with header and body fields side by
 * side. Where both levels carry a sender or receiver number, the columns are split into a Header
 * and a Body variant. Two nullable references tie the row to an ltblSICKLEAVE_REQUEST and an
 * ltblSICKLEAVE_RESPONSE, and either may be unset.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    
    public class tblEAU_RESPONSE
    {
        public int Id { get; set; }
        public System.DateTime Created { get; set; }
        public string Verfahrensmerkmal { get; set; }
        public string Versionsnummer { get; set; }
        /// <summary>
        /// These pair with AbsendernummerBody and EmpfaengernummerBody further down, so the same
        /// field from both levels fits in one row.
        /// </summary>
        public string AbsendernummerHeader { get; set; }
        public string EmpfaengernummerHeader { get; set; }
        public System.DateTime Datum_Erstellung { get; set; }
        public string Dateifolgenummer { get; set; }
        public string Produkt_Identifier { get; set; }
        public string Modifikations_Identifier { get; set; }
        public string Datensatz_ID { get; set; }
        public string Aktenzeichen_Verursacher { get; set; }
        public string AbsendernummerBody { get; set; }
        public string EmpfaengernummerBody { get; set; }
        public string Stornokennzeichen { get; set; }
        public string Datensatz_ID_Ursprungsm { get; set; }
        public string Betriebsnummer_Verursacher { get; set; }
        public string Ansp_Geschlecht { get; set; }
        public string Ansp_Name { get; set; }
        public string Ansp_Telefon { get; set; }
        public string Ansp_FAX { get; set; }
        public string Ansp_Email { get; set; }
        public string Ansp_Name1 { get; set; }
        public string Ansp_Name2 { get; set; }
        public string Ansp_Name3 { get; set; }
        public string Ansp_PLZ { get; set; }
        public string Ansp_Ort { get; set; }
        public string Ansp_Strasse { get; set; }
        public string Ansp_Haus_Nr { get; set; }
        public string MA_Geschlecht { get; set; }
        public string MA_Vorname { get; set; }
        public string MA_Familienname { get; set; }
        public string MA_VSNR { get; set; }
        /// <summary>
        /// AU_ab_AG is the only required date of the AU_ block; every other AU_ date is nullable
        /// and may be absent.
        /// </summary>
        public System.DateTime AU_ab_AG { get; set; }
        public Nullable<System.DateTime> AU_seit { get; set; }
        public Nullable<System.DateTime> AU_voraussichtlich_bis { get; set; }
        public Nullable<System.DateTime> AU_festgestellt_am { get; set; }
        public Nullable<int> AU_Kennzeichen { get; set; }
        /// <summary>
        /// These flags are strings, while ltblSICKLEAVE_RESPONSE holds its ArbeitsUnfall, DArzt and
        /// Unfall flags as nullable bools, so copying between the two needs a conversion.
        /// </summary>
        public string AU_Arbeitsunfall { get; set; }
        public string AU_D_Arzt_zugewiesen { get; set; }
        public string AU_Sonstiger_Unfall { get; set; }
        public Nullable<System.DateTime> AU_Aufnahmetag { get; set; }
        public Nullable<System.DateTime> AU_Dauer_der_KH { get; set; }
        public string AU_Erstbescheinigung { get; set; }
        public string AU_Folgebescheinigung { get; set; }
        public string Response_ID { get; set; }
        public string Dateifolgenummer_Original { get; set; }
        /// <summary>
        /// Both references are nullable, so a response can be stored before it is matched to a
        /// request or a response record; the matching navigation is then null.
        /// </summary>
        public Nullable<int> refSickleave_Request { get; set; }
        public Nullable<int> refSickleave_Response { get; set; }
        public string Referenz_ID { get; set; }

        public virtual ltblSICKLEAVE_REQUEST ltblSICKLEAVE_REQUEST { get; set; }
        public virtual ltblSICKLEAVE_RESPONSE ltblSICKLEAVE_RESPONSE { get; set; }
    }
}
