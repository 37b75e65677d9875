/*
 * Holds one request header record as columns and groups under it the request bodies and transfers
 * that point back at it through their nullable header references.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public class tblEAU_REQUEST_HEADER
    {
        /// <summary>
        /// Both collections start empty so bodies and transfers can be added to a new header before
        /// it is saved.
        /// </summary>
        public tblEAU_REQUEST_HEADER()
        {
            this.tblEAU_REQUEST_BODY = new HashSet<tblEAU_REQUEST_BODY>();
            this.tblEAU_TRANSFER = new HashSet<tblEAU_TRANSFER>();
        }
    
        public int Id { get; set; }
        public System.DateTime Created { get; set; }
        public string Verfahrensmerkmal { get; set; }
        public string Versionsnummer { get; set; }
        public string Absendernummer { get; set; }
        public string Empfaengernummer { get; set; }
        public System.DateTime Datum_Erstellung { get; set; }
        /// <summary>
        /// Dateifolgenummer is a string here while tblFILESEQUENCENUMBER keeps FilesequenceNumber
        /// as an int, so moving the value between them needs a conversion.
        /// </summary>
        public string Dateifolgenummer { get; set; }
        public string Produkt_Identifier { get; set; }
        public string Modifikations_Identifier { get; set; }
        public string Name_Dateiersteller { get; set; }
        public string PLZ_Betrieb { get; set; }
        public string Ort_Betrieb { get; set; }
        public string Strasse_Betrieb { get; set; }
        public string Haus_Nr_Betrieb { get; set; }
        public string Anrede_Ansp { get; set; }
        public string Vorname_Ansp { get; set; }
        public string Nachname_Ansp { get; set; }
        public string Telefon_Ansp { get; set; }
        public string Email_Ansp { get; set; }
    
        public virtual ICollection<tblEAU_REQUEST_BODY> tblEAU_REQUEST_BODY { get; set; }
        public virtual ICollection<tblEAU_TRANSFER> tblEAU_TRANSFER { get; set; }
    }
}
