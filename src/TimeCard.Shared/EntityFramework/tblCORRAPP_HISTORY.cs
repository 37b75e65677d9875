/*
 * Records one timed action on a correction entry. refPerson is nullable and has no navigation
 * property, so it holds only a plain key value.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblCORRAPP_HISTORY
    {
        public int Id { get; set; }
        public int refCorrApp { get; set; }
        public Nullable<int> refPerson { get; set; }
        public System.DateTime ActionTime { get; set; }
        public int eActionType { get; set; }
        public string Description { get; set; }
    
        public virtual tblCORRAPP tblCORRAPP { get; set; }
    }
}
