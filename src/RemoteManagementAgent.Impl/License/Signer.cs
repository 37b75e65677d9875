namespace Welrodex.Tc10RemoteManagementAgent.License
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Text;
    using System.Xml;

    public class Signer
    {
        public static void Sign(string licenseFile, string keyFile, string pass)
        {
            try
            {
                using (var cert = new X509Certificate2(keyFile, pass))
                {
                    string signedFile = Path.Combine(Path.GetDirectoryName(licenseFile), Path.GetFileNameWithoutExtension(licenseFile) + "_signed.xml");
                    SignXmlFile(licenseFile, signedFile, cert.GetRSAPrivateKey());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw e;
            }
        }

        public static string[] Verify(string dir, string licenseFile, string keyFile = null, string moduleName = "server")
        {
            if (!Directory.Exists(dir))
                throw new ApplicationException("License file does not exist");

            var fileList = new List<string>();

            if (licenseFile.Contains("*") || !licenseFile.Contains("\\"))
            {
                var list = Directory.GetFiles(dir, licenseFile, SearchOption.AllDirectories);
                fileList.AddRange(list);
            }
            else
            {
                if (!File.Exists(licenseFile))
                    throw new ApplicationException("License file does not exist");
                fileList.Add(licenseFile);
            }
            // order the files by folder and then by creation date
            fileList = fileList.OrderBy(x => Path.GetDirectoryName(x)).ThenBy(x => File.GetCreationTimeUtc(x)).ToList();

            string pem = null;
            if (keyFile != null)
            {
                pem = File.ReadAllText(keyFile);
            }
            else
            {
                // find the first embedded resource with extension crt and load that.
                var resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(x => Path.GetExtension(x).ToLower() == ".crt");
                if (string.IsNullOrEmpty(resourceName))
                    return null;
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    pem = reader.ReadToEnd();
                }
            }
            string customerName = null;
            var validLicenses = new List<string>();
            fileList.ForEach(x =>
            {
                try
                {
                    var name = VerifyFile(x, pem, moduleName);
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (customerName == null)
                            customerName = name;
                        if (customerName == name)
                            validLicenses.Add(x);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            });
            return validLicenses.ToArray();
        }

        /// <summary>
        /// Verify signed license file
        /// </summary>
        /// <param name="licenseFile">The license xml file protected with xml digital signature</param>
        /// <param name="pem">The certificate holding the public key for the license signature in PEM format</param>
        /// <returns>The customer name of a correctly signed license, otherwise null</returns>
        private static string VerifyFile(string licenseFile, string pem, string moduleName = "server")
        {
            // convert string to stream
            byte[] byteArray = GetBytesFromPEM(pem, "CERTIFICATE");

            using (var cert = new X509Certificate2(byteArray))
            {
                string customerName = null;
                bool result = VerifyXmlFile(licenseFile, cert.GetRSAPublicKey());
                if (result)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(licenseFile);
                    // check name
                    XmlNodeList nodeList = doc.GetElementsByTagName("Name");
                    for (int i = 0; i < nodeList.Count && string.IsNullOrWhiteSpace(customerName); i++)
                        customerName = nodeList[i].InnerText;
                    // check organisation
                    if (string.IsNullOrWhiteSpace(customerName))
                    {
                        nodeList = doc.GetElementsByTagName("Organisation");
                        for (int i = 0; i < nodeList.Count && string.IsNullOrWhiteSpace(customerName); i++)
                            customerName = nodeList[i].InnerText;
                    }
                    if (string.IsNullOrWhiteSpace(customerName))
                        return null;
                    customerName = customerName.Trim();
                    // get license validity
                    bool isValid = false;
                    nodeList = doc.GetElementsByTagName("Module");
                    for (int i = 0; i < nodeList.Count && !isValid; i++)
                    {
                        XmlNode moduleNode = nodeList[i];
                        if (moduleNode.Attributes["name"].Value == moduleName)
                        {
                            string[] validFrom = moduleNode.Attributes["valid-from"].Value.Split('-');
                            string[] validTo = moduleNode.Attributes["valid-to"].Value.Split('-');
                            isValid = new DateTime(int.Parse(validFrom[0]), int.Parse(validFrom[1]), int.Parse(validFrom[2])) <= DateTime.Today
                                && new DateTime(int.Parse(validTo[0]), int.Parse(validTo[1]), int.Parse(validTo[2])) >= DateTime.Today;
                        }
                    }
                }
                return customerName;
            }
        }

        /// <summary>
        /// Get the DER bytes of a section from text in PEM format
        /// </summary>
        /// <param name="pemString"></param>
        /// <returns></returns>
        private static byte[] GetBytesFromPEM(string pemString, string section)
        {
            string header = string.Format("-----BEGIN {0}-----", section);
            string footer = string.Format("-----END {0}-----", section);

            int start = pemString.IndexOf(header, StringComparison.Ordinal);
            if (start < 0)
                return null;

            start += header.Length;
            int end = pemString.IndexOf(footer, start, StringComparison.Ordinal) - start;

            if (end < 0)
                return null;

            return Convert.FromBase64String(pemString.Substring(start, end));
        }

        private static void SignXmlFile(string fileName, string signedFileName, RSA key)
        {
            // Create a new XML document.
            XmlDocument xmlDoc = new XmlDocument();

            // Load the passed XML file using its name.
            xmlDoc.Load(new XmlTextReader(fileName) { XmlResolver = null });

            // Create a SignedXml object.
            SignedXml signedXml = new SignedXml(xmlDoc);

            // Add the key to the SignedXml document.
            signedXml.SigningKey = key;

            // Create a reference to be signed.
            Reference reference = new Reference();
            reference.Uri = "";

            // Add an enveloped transformation to the reference.
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
            
            XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            // Add the reference to the SignedXml object.
            signedXml.AddReference(reference);

            // Compute the signature.
            signedXml.ComputeSignature();

            // Get the XML representation of the signature and save
            // it to an XmlElement object.
            XmlElement xmlDigitalSignature = signedXml.GetXml();

            // Append the element to the XML document.
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));

            if (xmlDoc.FirstChild is XmlDeclaration)
            {
                xmlDoc.RemoveChild(xmlDoc.FirstChild);
            }

            // Save the signed XML document to a file specified
            // using the passed string.
            XmlTextWriter xmltw = new XmlTextWriter(signedFileName, new UTF8Encoding(false));
            xmlDoc.WriteTo(xmltw);
            xmltw.Close();
        }

        private static bool VerifyXmlFile(string fileName, RSA key)
        {
            // Create a new XML document.
            XmlDocument xmlDocument = new XmlDocument();

            // Load the passed XML file into the document.
            xmlDocument.Load(fileName);

            // Create a new SignedXml object and pass it
            // the XML document class.
            SignedXml signedXml = new SignedXml(xmlDocument);

            // Find the "Signature" node and create a new
            // XmlNodeList object.
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Signature");

            if (nodeList == null || nodeList.Count == 0)
                return false;

            // Load the signature node.
            signedXml.LoadXml((XmlElement)nodeList[0]);
            
            // Check the signature and return the result.
            return signedXml.CheckSignature(key);
        }
    }
}
