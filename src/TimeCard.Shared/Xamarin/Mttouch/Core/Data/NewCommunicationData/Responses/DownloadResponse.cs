/*
 * Downloaded file given as its name and its content.
 */
using System.Runtime.Serialization;

namespace Xamarin.Mttouch.Core.Data.NewCommunicationData.Responses {
	[DataContract]
	public class DownloadResponse {
		[DataMember] public string Name { get; set; }

		[DataMember] public string Content { get; set; }
	}
}
