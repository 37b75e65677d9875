/*
 * Carries a person's access-check answer as a serializable response, adding one yes/no flag to the
 * Response base.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Web.Http.Description;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Responses
{
    [DataContract]
    public class PersonAccessResponse : TcTerminalServer.Responses.Response
    {

        /// <summary>
        /// Under DataContract, only members marked DataMember are serialized, so this flag needs
        /// the attribute.
        /// </summary>
        [DataMember]
        public bool HasAccess { get; set; }

        public PersonAccessResponse()
        {
        }
    }
}
