/*
 * Request payload that adds a picture carried as a string in FileStream to the shared request
 * data.
 */
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Reqests
{
    [DataContract]
    public class PersonalPictureRequest : TcTerminalServer.Data.RequestData
    {
        [DataMember]
        public string FileStream { get; set; }

    }
}
