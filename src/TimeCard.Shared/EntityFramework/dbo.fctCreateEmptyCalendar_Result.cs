/*
 * Holds one row from EntitiesModel.fctCreateEmptyCalendar. It has the week-end result's columns
 * except color.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctCreateEmptyCalendar_Result
    {
        public Nullable<int> refPerson { get; set; }
        public Nullable<System.DateTime> tag { get; set; }
        public Nullable<int> zeile { get; set; }
        public Nullable<int> weekday { get; set; }
    }
}
