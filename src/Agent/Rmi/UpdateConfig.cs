/*
 * Holds a version manifest as XML, taken from the given string or, when that is null or empty,
 * downloaded from a URL. On every read, each version property searches the versions/version
 * elements for the one whose name attribute matches its key and parses that element's text into a
 * System.Version.
 */
using System;
using System.Security;
using System.Xml;

namespace Brabenia.TimeCard.Agent.Rmi
{
    public class UpdateConfig
    {
        public XmlDocument XmlDoc { get; private set; }

        /// <summary>
        /// For example, &lt;version name="timeCard"&gt;3.2.1&lt;/version&gt; yields Version 3.2.1;
        /// the text needs two to four numeric parts, or the Version constructor throws.
        /// </summary>
        public Version TimeCard { get {
                var ver = GetNode("//versions/version", "name", "timeCard" );
                return new Version(ver.InnerText);
            } }

        public Version SQL { get {
                var ver = GetNode("//versions/version", "name", "sql" );
                return new Version(ver.InnerText);
            } }

        public Version DB { get {
                var ver = GetNode("//versions/version", "name", "db" );
                return new Version(ver.InnerText);
            } }

        public Version Web { get {
                var ver = GetNode("//versions/version", "name", "web" );
                return new Version(ver.InnerText);
            } }

        public Version TerminalServer
        {
            get
            {
                var ver = GetNode("//versions/version", "name", "terminals");
                return new Version(ver.InnerText);
            }
        }

        public Version AppServer
        {
            get
            {
                var ver = GetNode("//versions/version", "name", "apps");
                return new Version(ver.InnerText);
            }
        }

        public UpdateConfig(string url, string xmldata = null)
        {
            var xml = xmldata;
            // When XML text is supplied, no download happens and url is ignored.
            if (string.IsNullOrEmpty(xmldata))
            {
                using (System.Net.WebClient req = new System.Net.WebClient())
                {
                    xml = req.DownloadString(url);
                }
            }
            XmlDoc = new XmlDocument();
            XmlDoc.LoadXml(xml);
        }

        private XmlNodeList GetNodes(string xpath)
        {
            return XmlDoc.SelectNodes(xpath);
        }

        /// <summary>
        /// Returns the first match in document order, comparing attribute values ordinally and
        /// case-sensitively and skipping nodes without the attribute; returns null when nothing
        /// matches.
        /// </summary>
        private XmlNode GetNode(string xpath, string attribute, string value)
        {
            var n = GetNodes(xpath);
            if (n == null || n.Count == 0)
                return null;
            foreach (XmlNode x in n)
            {
                XmlAttribute xa = x.Attributes[attribute];
                if (xa == null) continue;
                if (xa.Value.Equals(value)) return x;
            }
            return null;
        }

    }
}
