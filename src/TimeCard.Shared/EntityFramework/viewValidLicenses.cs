/*
 * A plain data shape for a licence row: key, type name, activation date, count, and two expiry
 * dates, one for the licence and one for its token.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewValidLicenses
    {
        public int Id { get; set; }

        public string Key { get; set; }

        public string NameType { get; set; }

        public DateTime ActivationDate { get; set; }

        public int Count { get; set; }

        public DateTime LicenseExpirationDate { get; set; }

        public DateTime TokenExpiration { get; set; }
    }
}
