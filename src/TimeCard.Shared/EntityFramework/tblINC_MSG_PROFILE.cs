/*
 * Entity attaching a message mask and an email address to one tblTREC_PROFILE through
 * refTrecProfile.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class tblINC_MSG_PROFILE
    {
        public int Id { get; set; }

        public int refTrecProfile { get; set; }

        public int SendMsgMask { get; set; }

        public string Email { get; set; }

        public virtual tblTREC_PROFILE tblTREC_PROFILE { get; set; }
    }
}
