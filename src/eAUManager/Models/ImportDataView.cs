/*
 * Holds one person row for import, with names, birth data, entry and termination dates, health
 * insurance data and a sync time.
 */
using System;
using System.Web;

namespace eAU_Manager.Models
{
    public class ImportDataView
    {
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string NamePrefix { get; set; }
        public string NameAffix { get; set; }
        public string NameTitel { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string Birthname { get; set; }
        public string Birthplace { get; set; }
        public System.DateTime Birthday { get; set; }
        public System.DateTime DateOfEntry { get; set; }
        /// <summary>
        /// All four dates here are non-nullable, so an unset value reads as DateTime.MinValue
        /// instead of null, unlike the Nullable dates in PersonView.
        /// </summary>
        public System.DateTime DateOfTermination { get; set; }
        public string HealthInsuranceBetriebsnummer { get; set; }
        public int PersonalNoTimeCard { get; set; }
        public System.DateTime LastSyncWithEAP { get; set; }
        public string HealthInsuranceName { get; set; }
        public bool NewPerson { get; set; }
        /// <summary>
        /// Gender is a bool here but a string in PersonView, so copying between them needs a
        /// conversion.
        /// </summary>
        public bool Gender { get; set; }
    }
}
