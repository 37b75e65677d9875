/*
 * Holds one row from EntitiesModel.fctGetAbsenceForGoBooking. Id, OrderNo, RGB, eType,
 * Token-related values and all the bool flags are non-nullable value types, so the function must
 * supply them. Only BreakThreshold, eReplaceTimeState and ReplaceTime accept NULL, and the strings
 * may also be null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctGetAbsenceForGoBooking_Result
    {
        public int Id { get; set; }
        public int OrderNo { get; set; }
        public string Token { get; set; }
        public int RGB { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsWorkingTime { get; set; }
        public int eType { get; set; }
        public Nullable<System.TimeSpan> BreakThreshold { get; set; }
        public Nullable<int> eReplaceTimeState { get; set; }
        public Nullable<System.TimeSpan> ReplaceTime { get; set; }
        public bool AnalysisRounding { get; set; }
        public bool AnalysisProject { get; set; }
        public bool AllowedAbsApp { get; set; }
        public bool AllowedAbsManual { get; set; }
        public bool AllowedAbsBooking { get; set; }
    }
}
