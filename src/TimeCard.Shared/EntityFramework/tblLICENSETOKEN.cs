/*
 * Entity for one licence token: a Guid, its expiry time and signature bytes, tied to its licence
 * by refLicense.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblLICENSETOKEN
    {
        public int Id { get; set; }

        public int refLicense { get; set; }

        public Guid Token { get; set; }

        public DateTime TokenExpiration { get; set; }

        public byte[] TokenSignature { get; set; }

        public virtual tblLICENSE tblLICENSE { get; set; }
    }
}
