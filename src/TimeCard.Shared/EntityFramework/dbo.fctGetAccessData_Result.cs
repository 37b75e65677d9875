/*
 * Holds one row from EntitiesModel.fctGetAccessData: From and To times, an Allowed flag, a Begin
 * and End range, Iteration and WeekDayMask, and the person with two validity periods. The times,
 * starts and counters are non-nullable, while Id, refPerson and the end dates may be NULL.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctGetAccessData_Result
    {
        public Nullable<int> Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public System.TimeSpan From { get; set; }
        public System.TimeSpan To { get; set; }
        public bool Allowed { get; set; }
        public System.DateTime Begin { get; set; }
        public Nullable<System.DateTime> End { get; set; }
        public int Iteration { get; set; }
        public int WeekDayMask { get; set; }
        public Nullable<int> refPerson { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public System.DateTime Acpers_ValidFrom { get; set; }
        public Nullable<System.DateTime> Acpers_ValidTo { get; set; }
        public System.DateTime Persong_ValidFrom { get; set; }
        public Nullable<System.DateTime> Persong_ValidTo { get; set; }
    }
}
