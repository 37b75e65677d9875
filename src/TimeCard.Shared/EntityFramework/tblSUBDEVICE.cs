/*
 * Maps a sub-device with refDevice, an optional refHostDevice, a type code, an address and a name,
 * plus a navigation to tblDEVICE.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSUBDEVICE
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        public int eType { get; set; }
        public string Address { get; set; }
        public string Name { get; set; }
        public Nullable<int> refHostDevice { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
    }
}
