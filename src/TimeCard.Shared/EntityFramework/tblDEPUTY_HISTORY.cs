/*
 * Records one dated action text for a deputy entry; its refDeputy key pairs with the tblDEPUTY
 * navigation property.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDEPUTY_HISTORY
    {
        public int Id { get; set; }
        public int refDeputy { get; set; }
        public System.DateTime ActionDate { get; set; }
        public string Action { get; set; }
    
        public virtual tblDEPUTY tblDEPUTY { get; set; }
    }
}
