/*
 * Holds one project record as plain get/set properties, matching uspGetLastProject_Result property
 * for property. Code that handles both must map each one separately or copy the fields across.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetOpenProject_Result {
        public int Id { get; set; }
        public Nullable<int> Number { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public System.DateTime Create { get; set; }
        /// <summary>
        /// Enddate is nullable, so comparisons against it must handle null.
        /// </summary>
        public Nullable<System.DateTime> Enddate { get; set; }
        public bool WorkingTimeDependent { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
    }
}
