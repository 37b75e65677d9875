/*
 * Base of all terminal responses. By default it reports success with error code 0 and no messages.
 * Subclasses add their payloads.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class Response
  {
    [DataMember]
    public bool Success { get; set; } = true;

    [DataMember]
    public int ErrorCode { get; set; } = 0;

    [DataMember]
    public string ErrorMessageInUserLanguag { get; set; } = null;

    [DataMember]
    public string ExceptionMessage { get; set; }

    [JsonIgnore]
    public Exception Exception { get => new Exception(this.ExceptionMessage); set => this.ExceptionMessage = value == null ? null : value.Message; }
  }
}
