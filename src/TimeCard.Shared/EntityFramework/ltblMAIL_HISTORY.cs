/*
 * Entity row recording a mail state and Description at an ActionTime for one ltblMAIL_RECEIVER,
 * whose ltblMAIL_HISTORY set holds these rows.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblMAIL_HISTORY
    {
        public int Id { get; set; }
        public int refReceiver { get; set; }
        public System.DateTime ActionTime { get; set; }
        public int eMailState { get; set; }
        public string Description { get; set; }

        public virtual ltblMAIL_RECEIVER ltblMAIL_RECEIVER { get; set; }
    }
}
