/*
 * Holds four nullable bools. Each may be true, false or null, so a reader deciding whether to act
 * must choose how null counts.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetSendMsgBits_Result {
        public Nullable<bool> SendToEmployee { get; set; }
        public Nullable<bool> SendToGroupLeader { get; set; }
        public Nullable<bool> SendToDepartmentMgr { get; set; }
        public Nullable<bool> SendToMail { get; set; }
    }
}
