/*
 * Holds one row from EntitiesModel.fctCreateEmptyCalendarWithWeekEnd. Every property is nullable,
 * so rows with NULL columns load without error.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctCreateEmptyCalendarWithWeekEnd_Result
    {
        public Nullable<int> refPerson { get; set; }
        public Nullable<System.DateTime> tag { get; set; }
        public Nullable<int> zeile { get; set; }
        public Nullable<int> weekday { get; set; }
        public Nullable<int> color { get; set; }
    }
}
