/*
 * Response with a base64 certificate and its signature. Both start as empty strings.
 */
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class GetCertificateResponse : Response
  {
    [DataMember]
    public string base64Cert = string.Empty;
    [DataMember]
    public string certSignature = string.Empty;
  }
}
