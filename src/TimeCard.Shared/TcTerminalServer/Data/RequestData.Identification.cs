/*
 * Identity and authorisation fields of the terminal request contract, each given a default of -1,
 * an empty string, false or null.
 */
using System;
using System.Runtime.Serialization;
namespace Brabenia.TimeCard.TcTerminalServer.Data
{    
    /// <summary>
    /// -1 and empty strings mean not supplied.
    /// </summary>
    [DataContract]
    public partial class RequestData
    {
        [DataMember]
        public int UserID { get; set; } = -1;
        [DataMember]
        public int CardID { get; set; } = -1;
        [DataMember]
        public string DeviceId { get; set; } = string.Empty;
        [DataMember]
        public String USER { get; set; } = string.Empty;
        [DataMember]
        public String PWD { get; set; } = string.Empty;
        [DataMember]
        public bool AdminAuthorised { get; set; } = false;
        /// <summary>
        /// GetDateTime in RequestDataExtension reads this value and returns null while it stays
        /// null or empty.
        /// </summary>
        [DataMember]
        public String AlternativeTime { get; set; } = null;        
        [DataMember]
        public String Token { get; set; } = null;
        [DataMember]
        public String TimeStamp { get; set; } = null;
    }
}
