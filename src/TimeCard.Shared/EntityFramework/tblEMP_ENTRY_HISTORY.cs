/*
 * Records one past employment span for an employee, with both DateOfEntry and DateOfTermination
 * required.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblEMP_ENTRY_HISTORY
    {
        public int Id { get; set; }
        public int refEmployee { get; set; }
        public System.DateTime DateOfEntry { get; set; }
        public System.DateTime DateOfTermination { get; set; }
    
        public virtual tblEMPLOYEE tblEMPLOYEE { get; set; }
    }
}
