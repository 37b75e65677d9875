/*
 * Entity for one text of a notification event, with an eType code and a language; the event's
 * collection lets one event hold several texts.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class tblNOTIFICATION_TEXT
    {
        public int Id { get; set; }

        public int refEvent { get; set; }

        public int eType { get; set; }

        public string Text { get; set; }

        public string Language { get; set; }

        public virtual tblNOTIFICATION_EVENT tblNOTIFICATION_EVENT { get; set; }
    }
}
