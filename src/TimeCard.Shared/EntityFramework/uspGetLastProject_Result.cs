/*
 * Holds one project record as plain get/set properties. It has exactly the same property names and
 * types as uspGetOpenProject_Result, but the two are separate classes, so values move between them
 * only by copying each property.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetLastProject_Result {
        public int Id { get; set; }
        public Nullable<int> Number { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public System.DateTime Create { get; set; }
        /// <summary>
        /// Create is required, while Enddate and Number may be null.
        /// </summary>
        public Nullable<System.DateTime> Enddate { get; set; }
        public bool WorkingTimeDependent { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
    }
}
