/*
 * Entity row giving a user profile rights on one function: four nullable Can flags and two
 * non-nullable Only flags.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblUSERPROFILE_FUNCTION
    {
        public int Id { get; set; }
        public int refUserProfile { get; set; }
        public int refFunction { get; set; }
        /// <summary>
        /// Nullable&lt;bool&gt;, so each Can flag has a third, null state besides true and false,
        /// and readers must handle it.
        /// </summary>
        public Nullable<bool> CanInsert { get; set; }
        public Nullable<bool> CanUpdate { get; set; }
        public Nullable<bool> CanDelete { get; set; }
        public Nullable<bool> CanSelect { get; set; }
        public bool OnlySelfEntries { get; set; }
        public bool OnlyInferiorEntries { get; set; }

        public virtual tblFUNCTION tblFUNCTION { get; set; }
        public virtual tblUSERPROFILE tblUSERPROFILE { get; set; }
    }
}
