/*
 * Request that ends a project and activity. Both references are 0 unless the caller sets them.
 */
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests {
	[DataContract]
	public class EndProjectRequest : RequestData {
		[DataMember] public int refProject = 0;
		[DataMember] public int refActivity = 0;
	}
}
