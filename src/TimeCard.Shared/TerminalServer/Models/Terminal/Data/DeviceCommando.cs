/*
 * A sealed, serializable command for a device, made of an integer Id, a string parameter and a
 * DeviceCommandos value that chooses the action.
 */
using Newtonsoft.Json;
using Brabenia.TimeCard.Core.Terminal.Terminal3;
using System.Runtime.Serialization;
using System.Web.Http.Description;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Data
{
    [DataContract]
    public sealed class DeviceCommando
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Parameter { get; set; }
        [DataMember]
        public DeviceCommandos Command { get; set; }
    }
}
