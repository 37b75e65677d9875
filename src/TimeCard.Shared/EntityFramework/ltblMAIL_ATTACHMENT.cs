/*
 * Entity row for one attachment of a tblMAIL, holding media type and subtype, a file name, and its
 * Content as a string.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblMAIL_ATTACHMENT
    {
        public int Id { get; set; }
        public int refMail { get; set; }
        public string MediaType { get; set; }
        public string MediaSubtype { get; set; }
        public string FileName { get; set; }
        public string Content { get; set; }

        public virtual tblMAIL tblMAIL { get; set; }
    }
}
