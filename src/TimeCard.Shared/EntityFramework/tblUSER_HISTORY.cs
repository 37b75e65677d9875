/*
 * Records a user name of a tblUSER for a period. Unlike on tblUSER, both ValidFrom and ValidTo are
 * required here, so every entry has a closed range.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblUSER_HISTORY
    {
        public int Id { get; set; }
        public int refUser { get; set; }
        public string UserName { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public System.DateTime ValidTo { get; set; }
    
        public virtual tblUSER tblUSER { get; set; }
    }
}
