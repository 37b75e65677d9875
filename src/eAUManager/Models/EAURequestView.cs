/*
 * Plain data holder for one request record, with no logic, validation or defaults. Most properties
 * are grouped by name prefix into BN, Ansp and MA fields. Every value except Id, Created and the
 * three Nullable dates is a string, so number-like values keep their exact text, leading zeros
 * included.
 */
namespace eAU_Manager.Models
{
    using System;
    
    public class EAURequestView
    {
        public int Id { get; set; }
        /// <summary>
        /// Created is not nullable, so an instance built without it holds DateTime.MinValue,
        /// whereas Erstelldatum, MAGeburtsdatum and BeginnAUAG can be null.
        /// </summary>
        public System.DateTime Created { get; set; }
        public string Versionsnummer { get; set; }
        public string Prod_ID { get; set; }
        public string Mod_ID { get; set; }
        public string Dateifolgenummer { get; set; }
        public Nullable<System.DateTime> Erstelldatum { get; set; }
        public string BNAbsender { get; set; }
        public string BNAnnahmestelle { get; set; }
        public string BNKK { get; set; }
        public string BNVerursacher { get; set; }
        public string BNAbrechnungsstelle { get; set; }
        /// <summary>
        /// StornoKennzeichen is free text; no set of allowed values is enforced here.
        /// </summary>
        public string StornoKennzeichen { get; set; }
        public string DatensatzUrsprungsmeldung { get; set; }
        public string AnspGeschlecht { get; set; }
        public string AnspName { get; set; }
        public string AnspTelefon { get; set; }
        public string AnspFax { get; set; }
        public string AnspEMail { get; set; }
        public string AnspName1 { get; set; }
        public string AnspName2 { get; set; }
        public string AnspName3 { get; set; }
        public string AnspPLZ { get; set; }
        public string AnspOrt { get; set; }
        public string AnspStrasse { get; set; }
        public string AnspHausNr { get; set; }
        public string MAVorname { get; set; }
        public string MANachname { get; set; }
        public string MAGeburtsname { get; set; }
        public Nullable<System.DateTime> MAGeburtsdatum { get; set; }
        public string MAGeburtsort { get; set; }
        public string MA_VSNR { get; set; }
        public Nullable<System.DateTime> BeginnAUAG { get; set; }
        public string Empfaengernummer { get; set; }
        public string Absendernummer { get; set; }
        public string AktenzeichenVerursacher { get; set; }
    }
}
