/*
 * Holds one schedule row. Its first six properties match uspGetValidSchedules_Result, followed by
 * refWorkingProfile, Caption and BeginAddHours. ValidTo is the only nullable property.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetScheduleExtension_Result {
        public int Id { get; set; }
        public int refTRecProfile { get; set; }
        public System.DateTime Created { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public Nullable<System.DateTime> ValidTo { get; set; }
        public int eScheduleTask { get; set; }
        public int refWorkingProfile { get; set; }
        public string Caption { get; set; }
        public int BeginAddHours { get; set; }
    }
}
