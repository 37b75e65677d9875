/*
 * Declares four partial row types with plain settable properties. Nullable ints and dates let a
 * null column arrive as null instead of zero or DateTime.MinValue.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{    
    public partial class C__RefactorLog
    {
        public System.Guid OperationKey { get; set; }
    }

    public partial class CalculatedChangedColumns_Result
    {
        /// <summary>
        /// Value is held as a string whatever the column's type, so readers convert it themselves.
        /// </summary>
        public Nullable<int> TablePk { get; set; }
        public string Column { get; set; }
        public string Value { get; set; }
    }

    public partial class checkAbsenceIsValid_Result
    {
        public Nullable<int> confAbsApp { get; set; }
        public string confAbsence { get; set; }
    }

    public partial class createShiftCalendar_Result
    {
        public Nullable<int> refTRrecProfile { get; set; }
        /// <summary>
        /// shiftDate is nullable, so check HasValue before using the date.
        /// </summary>
        public Nullable<System.DateTime> shiftDate { get; set; }
        public Nullable<int> refWP { get; set; }
    }  
}
