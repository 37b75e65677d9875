/*
 * Request carrying the absence application details to change, on top of the shared request data.
 */
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;
using Brabenia.TimeCard.TcTerminalServer.Data;
using Brabenia.TimeCard.WebServer.Models;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests {
	[DataContract]
	public class ChangeAbsenseApplicationRequest : RequestData {
		[DataMember] public AbsenceApplicationDetailsView AbsenseApplication { get; set; }
	}
}
