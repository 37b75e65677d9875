/*
 * Holds one row from EntitiesModel.fctGetAccessDataForTerminals. It has the same columns as
 * fctGetAccessData_Result plus accesskey, AcKey_State and the AcKey validity pair. Each Begin or
 * ValidFrom is non-nullable while the matching End or ValidTo is nullable, so only the end of each
 * period can be NULL.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctGetAccessDataForTerminals_Result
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
        public string accesskey { get; set; }
        public Nullable<int> AcKey_State { get; set; }
        public System.DateTime AcKey_ValidFrom { get; set; }
        public Nullable<System.DateTime> AcKey_ValidTo { get; set; }
    }
}
