/*
 * Stores a public key as bytes for one device, with an optional user. refUser and the tblUSER
 * navigation are both allowed to be empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDEVICE_DIRECT
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        public Nullable<int> refUser { get; set; }
        public byte[] PublicKey { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
        public virtual tblUSER tblUSER { get; set; }
    }
}
