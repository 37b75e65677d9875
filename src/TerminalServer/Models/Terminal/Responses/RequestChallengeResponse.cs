/*
 * Response that carries a challenge string, which is null until it is assigned and serialized as a
 * data member field.
 */
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Responses
{
    [DataContract]
    public class RequestChallengeResponse : TcTerminalServer.Responses.Response
    {
        [DataMember]
        public string Challenge = null;

        public RequestChallengeResponse()
        {
        }
    }
}
