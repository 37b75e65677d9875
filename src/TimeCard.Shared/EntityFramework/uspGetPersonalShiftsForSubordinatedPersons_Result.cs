/*
 * Holds one shift assignment row with person names as plain get/set properties. ValidFrom is
 * required, while ValidTo and RGB may be null.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetPersonalShiftsForSubordinatedPersons_Result {
        public int Id { get; set; }
        public int refWorkingProfile { get; set; }
        public string Caption { get; set; }
        public System.DateTime ValidFrom { get; set; }
        /// <summary>
        /// In C#, any &lt;, &gt;, &lt;= or &gt;= comparison with a null Nullable&lt;DateTime&gt;
        /// yields false, so range checks on ValidTo must test for null explicitly.
        /// </summary>
        public Nullable<System.DateTime> ValidTo { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public Nullable<int> RGB { get; set; }
        public int refPerson { get; set; }
    }
}
