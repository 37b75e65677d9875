/*
 * Reads values out of an XML license file: the customer name, the product and per-module settings.
 * GetProduct passes its loaded document to GetOrganisation. It then lets GetTestProduct replace
 * the product with the "product" claim of a JWT file stored beside the license. CheckJWT accepts
 * that token only inside its validFrom/validTo window and when its "customer" claim equals the
 * organisation. The XML readers catch every exception and return null instead.
 */
namespace Welrodex.Tc10RemoteManagementAgent.License
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;

    public class LicenceUtils
    {
        /// <summary>
        /// Takes the first Name element with non-blank text, falling back to Organisation elements
        /// only when no Name has any; the result is trimmed, and blank or unloadable input gives
        /// null. When xmlDocument is supplied, licenseFile is not read.
        /// </summary>
        public static string GetOrganisation(string licenseFile, XmlDocument xmlDocument = null)
        {
            try
            {
                if (xmlDocument == null)
                {
                    xmlDocument = new XmlDocument();
                    xmlDocument.Load(licenseFile);
                }

                string value = null;
                XmlNodeList nodeList;

                nodeList = xmlDocument.GetElementsByTagName("Name");
                for (int i = 0; i < nodeList.Count && string.IsNullOrWhiteSpace(value); i++)
                    value = nodeList[i].InnerText;

                if (string.IsNullOrWhiteSpace(value))
                {
                    nodeList = xmlDocument.GetElementsByTagName("Organisation");
                    for (int i = 0; i < nodeList.Count && string.IsNullOrWhiteSpace(value); i++)
                        value = nodeList[i].InnerText;
                }
                if (string.IsNullOrWhiteSpace(value))
                    return null;
                return value.Trim();
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static string GetProduct(string licenseFile, XmlDocument xmlDocument = null)
        {
            try
            {
                if (xmlDocument == null)
                {
                    xmlDocument = new XmlDocument();
                    xmlDocument.Load(licenseFile);
                }

                string value = null;
                XmlNodeList nodeList;

                nodeList = xmlDocument.GetElementsByTagName("Product");
                for (int i = 0; i < nodeList.Count && string.IsNullOrWhiteSpace(value); i++)
                    value = nodeList[i].InnerText;
                // A license without a non-blank Product element counts as "premium"; the value is
                // then lower-cased, e.g. " Premium " becomes "premium".
                if (string.IsNullOrWhiteSpace(value))
                    value = "premium";
                value = value.Trim().ToLower();

                // now check if we have a test override
                string org = GetOrganisation(licenseFile, xmlDocument);
                string overrideProduct = GetTestProduct(licenseFile, org);
                if (!string.IsNullOrEmpty(overrideProduct))
                    value = overrideProduct;
                return value;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null when the test file is missing, unreadable or rejected by CheckJWT, so
        /// GetProduct keeps the XML value.
        /// </summary>
        private static string GetTestProduct(string licenceFile, string org, string testFile = "premium-test.jwt")
        {
            try
            {
                var path = Path.Combine(Path.GetDirectoryName(licenceFile), testFile);
                string jwt = File.ReadAllText(path);
                var json = CheckJWT(jwt, org);
                // now we know there is a valid JWT
                return (string)json["product"];
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Only the middle, claims segment is decoded; the other two segments are only counted.
        /// Throws when the token is blank, malformed, outside its date window or issued for another
        /// customer.
        /// </summary>
        public static JObject CheckJWT(string jwt, string org)
        {
            if (string.IsNullOrWhiteSpace(jwt))
                throw new ArgumentException("JWT must not be null or empty");

            string[] parts = jwt.Split('.');
            if (parts.Length != 3)
                throw new ArgumentException("JWT must consist of 3 parts");

            var base64 = parts[1];
            // JWT segments use base64url without padding, so the alphabet is mapped back and '='
            // appended until the length is a multiple of four, e.g. a 10-character segment gets
            // two.
            base64 = base64.Replace('_', '/').Replace('-', '+');
            while (base64.Length % 4 != 0)
                base64 += "=";
            var decoded = Convert.FromBase64String(base64);
            string JWTClaimsSetString = Encoding.UTF8.GetString(decoded);

            // DateParseHandling.None keeps date claims as raw strings, so the casts below get the
            // original text for DateTime.Parse.
            var json = JsonConvert.DeserializeObject<JObject>(
                JWTClaimsSetString, 
                new JsonSerializerSettings 
                {
                    DateParseHandling = DateParseHandling.None
                });

            var validFrom = (string)json["validFrom"];
            var validTo = (string)json["validTo"];

            // Either bound may be absent, leaving that side of the window open.
            if (validFrom != null)
            {
                if (DateTime.Parse(validFrom) > DateTime.Now)
                    throw new ApplicationException("JWT not valid");
            }
            if (validTo != null)
            {
                if (DateTime.Parse(validTo) < DateTime.Now)
                    throw new ApplicationException("JWT expired");
            }
            var customer = (string)json["customer"];
            // String equality here is ordinal and case-sensitive.
            if (org != customer)
                throw new ApplicationException("Wrong customer");
            return json;
        }

        /// <summary>
        /// Searches each Module whose name attribute equals moduleName for a direct Setting child
        /// whose key equals name and returns its value attribute; the first match wins. A missing
        /// file or a Module without a name attribute ends in the catch and null.
        /// </summary>
        public static string GetSetting(string licenseFile, string name, string moduleName = "server")
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(licenseFile);
                XmlNodeList nodeList = doc.GetElementsByTagName("Module");
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode moduleNode = nodeList[i];
                    if (moduleNode.Attributes["name"].Value == moduleName)
                    {
                        for (int j = 0; j < moduleNode.ChildNodes.Count; j++)
                        {
                            var childNode = moduleNode.ChildNodes[j];
                            if (childNode.LocalName == "Setting" && childNode.Attributes["key"].Value == name)
                            {
                                string value = childNode.Attributes["value"].Value;
                                return value;
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
