/*
 * Holds one licence row as plain get/set properties. All three dates are required, so a missing
 * date cannot be represented and defaults to DateTime.MinValue.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewAllLicences {
        public int Id { get; set; }
        public string Key { get; set; }
        public string NameType { get; set; }
        public System.DateTime ActivationDate { get; set; }
        /// <summary>
        /// Count is a plain int with no range enforced here.
        /// </summary>
        public int Count { get; set; }
        public System.DateTime LicenseExpirationDate { get; set; }
        public System.DateTime TokenExpiration { get; set; }
    }
}
