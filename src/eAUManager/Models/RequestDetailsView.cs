/*
 * Flattens one request into a single model with its BN numbers, Dateifolgenummer, person data, AU
 * dates and three flags.
 */
using System;

namespace eAU_Manager.Models
{
    public class RequestDetailsView
    {
        public int Id { get; set; }
        public System.DateTime AU_AG { get; set; }
        public int Type { get; set; }
        public string BNAbsender { get; set; }
        public string BNVerursacher { get; set; }
        public string BNDatenAnnahme { get; set; }
        public string BNKK { get; set; }
        public string BNAbrechnungsstelle { get; set; }
        public string Dateifolgenummer { get; set; }
        public string AktenzeichenVerursacher { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public string Geschlecht { get; set; }
        public string SVNummer { get; set; }
        /// <summary>
        /// AUFestgestellt is non-nullable, while AUBeginn and AUEnde may each be null independently
        /// of the other.
        /// </summary>
        public System.DateTime AUFestgestellt { get; set; }
        public Nullable<System.DateTime> AUBeginn { get; set; }
        public Nullable<System.DateTime> AUEnde { get; set; }
        /// <summary>
        /// These three flags default to false when not set, so false cannot be told apart from a
        /// missing value.
        /// </summary>
        public bool Erstbescheinigung { get; set; }
        public bool Arbeitsunfall { get; set; }
        public bool DArzt { get; set; }
    }
}
