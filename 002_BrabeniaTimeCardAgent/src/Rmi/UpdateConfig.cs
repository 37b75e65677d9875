/*
 * Loads an XML document from a given string or, when that string is null or empty, downloads it
 * from the URL, then exposes version numbers read from version elements picked by their name
 * attribute. Each version property repeats the XPath search on every access and parses the
 * matching element's inner text.
 */
using System;
using System.Net;
using System.Xml;

namespace Brabenia.TimeCard.Agent.Rmi
{
    public class UpdateConfig
    {
        public XmlDocument XmlDoc { get; private set; }
        /// <summary>
        /// Text such as "1.2.3" parses into a Version; if no element matches, GetNode returns null
        /// and reading InnerText throws.
        /// </summary>
        public Version TimeCard { get { return new Version(GetNode("//versions/version", "name", "timeCard").InnerText); } }
        public Version SQL { get { return new Version(GetNode("//versions/version", "name", "sql").InnerText); } }
        public Version DB { get { return new Version(GetNode("//versions/version", "name", "db").InnerText); } }
        public Version Web { get { return new Version(GetNode("//versions/version", "name", "web").InnerText); } }
        public Version TerminalServer { get { return new Version(GetNode("//versions/version", "name", "terminals").InnerText); } }
        public Version AppServer { get { return new Version(GetNode("//versions/version", "name", "apps").InnerText); } }

        public UpdateConfig(string url, string xmldata = null)
        {
            // The url is only used when no XML text is supplied.
            if(string.IsNullOrEmpty(xmldata))
            {
                using (WebClient wc = new WebClient())
                    xmldata = wc.DownloadString(url);
            }

            XmlDoc = new XmlDocument();
            XmlDoc.LoadXml(xmldata);
        }

        private XmlNodeList GetNodes(string xpath)
        {
            return XmlDoc.SelectNodes(xpath);
        }
        private XmlNode GetNode(string xpath, string attribute, string value)
        {
            var nodes = GetNodes(xpath);
            if (nodes == null || nodes.Count == 0)
                return null;
            foreach (XmlNode n in nodes)
            {
                XmlAttribute attr = n.Attributes[attribute];
                // The match is case-sensitive and the first matching element in document order is
                // returned.
                if (attr != null && attr.Value.Equals(value))
                    return n;
            }
            return null;
        }
    }
}
