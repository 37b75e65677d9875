/*
 * Carries one record of absence settings as a flat set of public get/set properties with no logic
 * of its own, so every rule about these values lives in the code that fills and reads it. The
 * class is partial, so another declaration of it can add members without editing this one. With no
 * constructor, a new instance starts with every int at 0, every bool false and every string or
 * Nullable property null.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetLastAbsence_Result {
        public int Id { get; set; }
        public int OrderNo { get; set; }
        public string Token { get; set; }
        public int RGB { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsWorkingTime { get; set; }
        public int eType { get; set; }
        /// <summary>
        /// BreakThreshold, eReplaceTimeState, ReplaceTime, AltRGB, Created and refCreator are
        /// Nullable, so readers must check HasValue first, because Value throws when empty.
        /// </summary>
        public Nullable<System.TimeSpan> BreakThreshold { get; set; }
        public Nullable<int> eReplaceTimeState { get; set; }
        public Nullable<System.TimeSpan> ReplaceTime { get; set; }
        public bool AnalysisRounding { get; set; }
        public bool AnalysisProject { get; set; }
        public bool AllowedAbsApp { get; set; }
        public bool AllowedAbsBooking { get; set; }
        public bool AllowedAbsManual { get; set; }
        public bool UsePauseRule { get; set; }
        public bool RoundingLastGo { get; set; }
        public bool OnlyCoreTime { get; set; }
        /// <summary>
        /// AltRGB is nullable while RGB is not, so a fresh instance reports RGB as 0 but AltRGB as
        /// null.
        /// </summary>
        public Nullable<int> AltRGB { get; set; }
        public string AltName { get; set; }
        public bool PresenceAllowed { get; set; }
        public bool AlsoIllness { get; set; }
        public bool ReduceIllness { get; set; }
        public Nullable<System.DateTime> Created { get; set; }
        public Nullable<int> refCreator { get; set; }
        public bool NotifyAbsBooking { get; set; }
        public bool AllowedSelf { get; set; }
        public bool UserRestrictions { get; set; }
        public int WeightingType { get; set; }
        public bool isInAbsOverview { get; set; }
        public bool isInAbsOvrCol1 { get; set; }
        public bool isInAbsOvrCol2 { get; set; }
        public bool isInAbsOvrCol3 { get; set; }
    }
}
