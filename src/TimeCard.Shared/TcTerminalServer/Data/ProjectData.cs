/*
 * Bundles a project list and an activity list; the explicit data member names keep the wire names
 * fixed if the properties are renamed.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public sealed class ProjectData
    {
        [DataMember(Name="Projects")]
        public IList<Project> Projects { get; set; }
        [DataMember(Name="Activities")]
        public IList<Activity> Activities { get; set; }
    }
}
