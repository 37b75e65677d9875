/*
 * Represents one row of an import list: a Selected flag and an int State alongside a person's
 * names, dates, numbers and insurance data.
 */
using System;
using System.Web;

namespace eAU_Manager.Models
{
    public class ImportView
    {
        public int Id { get; set; }
        public bool Selected { get; set; }
        public int State { get; set; }
        public Nullable<System.DateTime> ValidFrom { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Sex { get; set; }
        public string Title { get; set; }
        public string Birthname { get; set; }
        public string Birthplace { get; set; }
        public string NamePrefix { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        /// <summary>
        /// PersonalNo is a Nullable long and PersonalNoAlpha a string; they are set independently,
        /// and nothing here keeps them in step.
        /// </summary>
        public Nullable<long> PersonalNo { get; set; }
        public string PersonalNoAlpha { get; set; }
        /// <summary>
        /// Unlike in PersonView, DateOfEntry is nullable here, so filling a PersonView from this
        /// row needs a value for its non-nullable DateOfEntry.
        /// </summary>
        public Nullable<System.DateTime> DateOfEntry { get; set; }
        public Nullable<System.DateTime> DateOfTermination { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string HealthInsuranceNumber { get; set; }
        public Nullable<System.DateTime> LastSyncEAP { get; set; }
        public string CompanyNumber { get; set; }
    }
}
