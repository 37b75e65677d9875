/*
 * Response listing projects for the terminal.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Responses {
	[DataContract]
	public class GetProjektsAndActivitysResponse : Response {
		[DataMember] public IList<Project> Projects { get; set; }
	}
}
