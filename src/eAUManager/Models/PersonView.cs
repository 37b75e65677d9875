/*
 * Holds one person's master data: names, birth details, entry and termination dates,
 * HealthInsuranceBN, PersonalNoAlpha, gender, nationality and company number.
 */
using System;

namespace eAU_Manager.Models
{
    public class PersonView
    {
        public int Id { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string NamePrefix { get; set; }
        public string NameAffix { get; set; }
        public string NameTitel { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string Birthname { get; set; }
        public string Birthplace { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        /// <summary>
        /// DateOfEntry and LastSyncEAP are non-nullable and read as DateTime.MinValue when unset,
        /// while Birthday and DateOfTermination may be null.
        /// </summary>
        public System.DateTime DateOfEntry { get; set; }
        public Nullable<System.DateTime> DateOfTermination { get; set; }
        public string HealthInsuranceBN { get; set; }
        public string PersonalNoAlpha { get; set; }
        public string Gender { get; set; }
        public string Nationality { get; set; }
        public System.DateTime LastSyncEAP { get; set; }
        public string CompanyNumber { get; set; }
    }
}
