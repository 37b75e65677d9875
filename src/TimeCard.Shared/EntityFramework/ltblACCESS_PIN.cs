/*
 * Entity row tied to an access key, holding Key and KeyEncrypted strings, a Challenge with an
 * optional ChallengeTime, and a FailedPins count.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblACCESS_PIN
    {
        public int Id { get; set; }
        public int refAccessKey { get; set; }
        public System.DateTime Created { get; set; }
        public string Key { get; set; }
        public string KeyEncrypted { get; set; }
        public string Challenge { get; set; }
        public Nullable<System.DateTime> ChallengeTime { get; set; }
        /// <summary>
        /// Plain int; nothing in this class caps or resets it.
        /// </summary>
        public int FailedPins { get; set; }

        public virtual tblACCESS_KEY tblACCESS_KEY { get; set; }
    }
}
