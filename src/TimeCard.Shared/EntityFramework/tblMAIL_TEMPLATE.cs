/*
 * Entity for one mail text template, classified by template, type and gender codes plus an LCID,
 * with a Changed flag and the text itself.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class tblMAIL_TEMPLATE
    {
        public int Id { get; set; }

        public int eMailTemplate { get; set; }

        public int eMailType { get; set; }

        public int eMailGender { get; set; }

        public int LCID { get; set; }

        public bool Changed { get; set; }

        public string Text { get; set; }
    }
}
