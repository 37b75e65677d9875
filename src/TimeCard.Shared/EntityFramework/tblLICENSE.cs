/*
 * Entity for a licence: key, type name, count, activation and expiration dates and a signature
 * kept as raw bytes. The tokens issued under it sit in a collection that the constructor starts
 * empty.
 */
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblLICENSE
    {
        public tblLICENSE()
        {
            this.tblLICENSETOKEN = new HashSet<tblLICENSETOKEN>();
        }

        public int Id { get; set; }

        public string Key { get; set; }

        public string NameType { get; set; }

        public int Count { get; set; }

        public DateTime ActivationDate { get; set; }

        public DateTime LicenseExpirationDate { get; set; }

        public byte[] LicenceSignature { get; set; }

        public virtual ICollection<tblLICENSETOKEN> tblLICENSETOKEN { get; set; }
    }
}
