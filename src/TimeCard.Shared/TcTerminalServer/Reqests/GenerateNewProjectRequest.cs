/*
 * Request carrying the name for a new project.
 */
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;
using Brabenia.TimeCard.TcTerminalServer.Data;


namespace Brabenia.TimeCard.TcTerminalServer.Reqests {
	public class GenerateNewProjectRequest : RequestData {
		[DataMember]
		public string Name { get; set; }
	}
}
