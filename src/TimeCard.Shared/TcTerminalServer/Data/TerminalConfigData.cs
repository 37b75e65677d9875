/*
 * Configuration sent to a terminal as public data contract fields. The strings default to empty,
 * except base64Cert, which starts as null.
 */
namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    using System.Runtime.Serialization;

    [DataContract]
    public class TerminalConfigData
    {
        [DataMember]
        public string companyName = string.Empty;

        [DataMember]
        public string devicePassword = string.Empty;

        [DataMember]
        public string line1 = string.Empty;

        [DataMember]
        public string line2 = string.Empty;

        [DataMember]
        public string domainName = string.Empty;

        [DataMember]
        public string adminUserName = string.Empty;

        [DataMember]
        public string adminPassword = string.Empty;

        [DataMember]
        public string base64Cert = null;

        /// <summary>
        /// restartTime and pollingInterval are plain strings, and nothing here checks their format.
        /// </summary>
        [DataMember]
        public string restartTime = string.Empty;

        [DataMember]
        public string deviceName = string.Empty;

        [DataMember]
        public string pollingInterval = "";

        [DataMember]
        public bool IsLogLevelDetailed = false;
    }
}
