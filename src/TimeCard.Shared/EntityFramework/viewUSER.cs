/*
 * A plain data shape joining a person's details with one user account. The person part holds name
 * parts, birthday, image, personnel numbers, sex, region and flags. The account part holds its id,
 * profiles, user name, password bytes, validity range, failed-login count, reset flag and domain
 * and Entra user names.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewUSER
    {
        public int pID { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }

        public string Title { get; set; }

        public string NameAffix { get; set; }

        public string NamePrefix { get; set; }

        public DateTime? Birthday { get; set; }

        public string Birthname { get; set; }

        public byte[] Image { get; set; }

        public long? PersonalNo { get; set; }

        public string PersonalNoAlpha { get; set; }

        public int? Sex { get; set; }

        public bool Deleted { get; set; }

        public int refRegion { get; set; }

        public bool Hidden { get; set; }
        /// <summary>
        /// pID is listed with the person fields and Id with the account fields, while refPerson is
        /// the account's link to a person.
        /// </summary>
        public int Id { get; set; }

        public int refPerson { get; set; }

        public int? refUserProfile { get; set; }

        public string UserName { get; set; }

        public byte[] Password { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// Stored as a byte, so its range is 0 to 255.
        /// </summary>
        public byte FailedLogins { get; set; }

        public bool PasswordReseted { get; set; }

        public string DomainUserName { get; set; }

        public int? refUserProfileElevated { get; set; }

        public string EntraUserName { get; set; }
    }
}
