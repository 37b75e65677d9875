/*
 * Holds one license row with its key, type name, count and activation, license and token dates.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewLicsAboutToExpire
        {
            public string Key { get; set; }
            public string NameType { get; set; }
            /// <summary>
            /// All three dates are non-nullable and default to DateTime.MinValue when unset.
            /// </summary>
            public System.DateTime ActivationDate { get; set; }
            public int Count { get; set; }
            public System.DateTime LicenseExpirationDate { get; set; }
            public System.DateTime TokenExpiration { get; set; }
        }
    
}
