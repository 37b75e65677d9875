/*
 * Holds one schedule row with six properties. It shares them, same names and types, with the first
 * six of uspGetScheduleExtension_Result.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetValidSchedules_Result {
        public int Id { get; set; }
        public int refTRecProfile { get; set; }
        public System.DateTime Created { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public Nullable<System.DateTime> ValidTo { get; set; }
        public int eScheduleTask { get; set; }
    }
}
