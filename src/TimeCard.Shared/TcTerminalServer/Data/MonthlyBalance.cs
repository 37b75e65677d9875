/*
 * Monthly figures for a user, all carried as preformatted strings; the class is marked both
 * Serializable and DataContract.
 */
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [System.Serializable,DataContract]
    public class  MonthlyBalance
    {
        [DataMember]
        public string Attendance { get; set; }
        [DataMember]
        public string Flexitime { get; set; }
        [DataMember]
        public string TargetTime { get; set; }
        [DataMember]
        public string BookedVecation { get; set; }
    }
}
