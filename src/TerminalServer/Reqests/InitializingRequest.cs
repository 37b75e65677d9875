/*
 * Request body carrying a challenge as a string, on top of the fields inherited from RequestData.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TerminalServer.Reqests
{
    [DataContract]
    public class InitializingRequest : RequestData
    {
        [DataMember]
        public string ChallengeBytes { get; set; }
    }
}
