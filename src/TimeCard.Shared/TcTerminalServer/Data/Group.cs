/*
 * A serializable group with an id and a name; through the field initializers, an unset group
 * reports id -1 and an empty name.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public class Group
    {
        [DataMember]
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private int id = -1;
        private string name = string.Empty;
    }
}
