/*
 * Holds a person's employment data: recording start, entry date, optional termination date, a date
 * for invalid balances and several license flags. Its entry history collection starts empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblEMPLOYEE
    {
        public tblEMPLOYEE()
        {
            this.tblEMP_ENTRY_HISTORY = new HashSet<tblEMP_ENTRY_HISTORY>();
        }
    
        public int Id { get; set; }
        public int refPerson { get; set; }
        public System.DateTime RecordingBegin { get; set; }
        public System.DateTime DateOfEntry { get; set; }
        /// <summary>
        /// Null means no termination date is set. In tblEMP_ENTRY_HISTORY the same field is
        /// required, so each history row carries both dates.
        /// </summary>
        public Nullable<System.DateTime> DateOfTermination { get; set; }
        public bool UseEmployeeLicense { get; set; }
        public bool UseEAULicense { get; set; }
        public bool UseWageLicence { get; set; }
        public Nullable<System.DateTime> DateInvalidBalance { get; set; }
        public bool UseESCalendarLicense { get; set; }
        public bool UseESARLicense { get; set; }
    
        public virtual ICollection<tblEMP_ENTRY_HISTORY> tblEMP_ENTRY_HISTORY { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}
