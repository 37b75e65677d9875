/*
 * Entity row placing a person in a group with Leader and IsDefault flags and a ValidFrom to
 * ValidTo range.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblPERSON_GROUPS
    {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refGroup { get; set; }
        public bool Leader { get; set; }
        public bool IsDefault { get; set; }
        public System.DateTime ValidFrom { get; set; }
        /// <summary>
        /// Nullable end, while ValidFrom is non-nullable and defaults to DateTime.MinValue if left
        /// unset.
        /// </summary>
        public System.DateTime? ValidTo { get; set; }

        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}
