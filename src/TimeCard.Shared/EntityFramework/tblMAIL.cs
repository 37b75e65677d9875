/*
 * Entity for a mail with a subject and both plain and HTML bodies. Its attachments and receivers
 * live in two link collections that the constructor starts empty, so they can be filled before
 * saving.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblMAIL
    {
        public tblMAIL()
        {
            this.ltblMAIL_ATTACHMENT = new HashSet<ltblMAIL_ATTACHMENT>();
            this.ltblMAIL_RECEIVER = new HashSet<ltblMAIL_RECEIVER>();
        }

        public int Id { get; set; }

        public string Subject { get; set; }

        public string BodyPlain { get; set; }

        public string BodyHtml { get; set; }

        public virtual ICollection<ltblMAIL_ATTACHMENT> ltblMAIL_ATTACHMENT { get; set; }

        public virtual ICollection<ltblMAIL_RECEIVER> ltblMAIL_RECEIVER { get; set; }
    }
}
