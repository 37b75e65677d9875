/*
 * Declares four access result codes as static readonly ints: 0 for the OK case and 1 to 3 for the
 * other outcomes. Instances hold no data.
 */
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{      
   [DataContract]
    public sealed class AccessTransactionValues
    {
        public AccessTransactionValues()
        {
        }

        [DataMember]
        public static readonly int RC_S1_ACCESS_OK = 0;
        [DataMember]
        public static readonly int RC_S1_BLOCKED_ACCESS_TIME = 1;
        [DataMember]
        public static readonly int RC_S1_BLOCKED_ACCESS_KEY = 2;
        [DataMember]
        public static readonly int RC_S1_UNKNOW_ACCESS_KEY = 3;

    }
}
