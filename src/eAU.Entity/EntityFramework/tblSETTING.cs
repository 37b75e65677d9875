/*
 * Holds a settings row: the Betriebsnummer with name, postcode, place and street fields under the
 * Betrieb prefix, contact details under the Techn and Fach prefixes, a day count and a date.
 */
namespace eAU_Entity.EntityFramework
{
    public class tblSETTING
    {
        public int Id { get; set; }
        public string Betriebsnummer { get; set; }
        public string BetriebName1 { get; set; }
        public string BetriebName2 { get; set; }
        public string BetriebName3 { get; set; }
        public string BetriebPLZ { get; set; }
        public string BetriebOrt { get; set; }
        public string BetriebStrasse { get; set; }
        public string BetriebHausNr { get; set; }
        /// <summary>
        /// Techn and Fach share the same contact shape (Geschlecht, Name, Telefon, Fax, EMail), all
        /// kept as strings; Fach also carries its own three name lines and address.
        /// </summary>
        public string TechnGeschlecht { get; set; }
        public string TechnName { get; set; }
        public string TechnTelefon { get; set; }
        public string TechnFax { get; set; }
        public string TechnEMail { get; set; }
        public string BetriebsnrAbrechnung { get; set; }
        public string FachGeschlecht { get; set; }
        public string FachName { get; set; }
        public string FachTelefon { get; set; }
        public string FachFax { get; set; }
        public string FachEMail { get; set; }
        public string FachName1 { get; set; }
        public string FachName2 { get; set; }
        public string FachName3 { get; set; }
        public string FachPLZ { get; set; }
        public string FachOrt { get; set; }
        public string FachStrasse { get; set; }
        public string FachHausNr { get; set; }
        /// <summary>
        /// Stored as a plain int; nothing in this class bounds its range.
        /// </summary>
        public int MaxDaysBeforeToday { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so a new instance holds DateTime.MinValue until a date is set.
        /// </summary>
        public System.DateTime eAU_2_0 { get; set; }
    }
}
