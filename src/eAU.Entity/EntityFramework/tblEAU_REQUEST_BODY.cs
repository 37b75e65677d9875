/*
 * Holds one outgoing request record as columns, most of them strings, plus a nullable link to a
 * tblEAU_REQUEST_HEADER and the collection of ltblSICKLEAVE_REQUEST rows that refer to it.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public class tblEAU_REQUEST_BODY
    {
        public tblEAU_REQUEST_BODY()
        {
            // The collection starts empty so requests can be added to a new body without a null
            // check.
            this.ltblSICKLEAVE_REQUEST = new HashSet<ltblSICKLEAVE_REQUEST>();
        }
    
        public int Id { get; set; }
        public System.DateTime Created { get; set; }
        /// <summary>
        /// Nullable, so a body can be saved before it belongs to a header; tblEAU_REQUEST_HEADER is
        /// then null.
        /// </summary>
        public Nullable<int> refREQUEST_HEADER { get; set; }
        /// <summary>
        /// Numbers and identifiers are kept as strings, which preserves leading zeros and fixed
        /// widths exactly as stored.
        /// </summary>
        public string Versionsnummer { get; set; }
        public string Absendernummer { get; set; }
        public string Empfaengernummer { get; set; }
        public System.DateTime Datum_Erstellung { get; set; }
        public string Produkt_Identifier { get; set; }
        public string Modifikations_Identifier { get; set; }
        public string Datensatz_ID { get; set; }
        public string Aktenzeichen_Verursacher { get; set; }
        public string Stornokennzeichen { get; set; }
        public string Datensatz_ID_Ursprungsm { get; set; }
        public string Betriebsnummer_Verursacher { get; set; }
        public string BBNR_Abrechnungsstelle { get; set; }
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
        public string MA_Geburtsname { get; set; }
        /// <summary>
        /// MA_Geburtsdatum, Datum_Erstellung and AUAG are non-nullable DateTime, so an unset value
        /// is written as DateTime.MinValue rather than NULL.
        /// </summary>
        public System.DateTime MA_Geburtsdatum { get; set; }
        public string MA_Geburtsort { get; set; }
        public System.DateTime AUAG { get; set; }
    
        public virtual ICollection<ltblSICKLEAVE_REQUEST> ltblSICKLEAVE_REQUEST { get; set; }
        public virtual tblEAU_REQUEST_HEADER tblEAU_REQUEST_HEADER { get; set; }
    }
}
