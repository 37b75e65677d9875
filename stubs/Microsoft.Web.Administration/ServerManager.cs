// Stand-in for Microsoft.Web.Administration.ServerManager (IIS configuration), which NuGet does not
// serve. Sites, bindings, application pools and configuration sections live in an XML file shaped
// like IIS's applicationHost.config: <configuration><system.applicationHost><sites/>
// <applicationPools/></system.applicationHost><location path="..."/></configuration>.
// The file is "applicationHost.config" in the folder named by the environment variable
// IIS_CONFIG_DIR, else by the appSetting "IisConfigDir", else %APPDATA%/IIS.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        internal const string SitesPath = "system.applicationHost/sites";
        internal const string PoolsPath = "system.applicationHost/applicationPools";

        private readonly XDocument document;
        private SiteCollection sites;
        private ApplicationPoolCollection applicationPools;
        private Configuration applicationHostConfiguration;
        private bool disposed;

        /// <summary>Reads the configuration file as it is now; later changes are kept until CommitChanges.</summary>
        public ServerManager()
        {
            ConfigurationFilePath = DefaultConfigurationFilePath();
            document = Load(ConfigurationFilePath);
        }

        /// <summary>The file this manager reads and writes.</summary>
        public string ConfigurationFilePath { get; }

        public SiteCollection Sites
        {
            get
            {
                CheckDisposed();
                return sites ?? (sites = new SiteCollection(this, Section(document.Root, SitesPath)));
            }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get
            {
                CheckDisposed();
                return applicationPools ?? (applicationPools = new ApplicationPoolCollection(Section(document.Root, PoolsPath)));
            }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            CheckDisposed();
            return applicationHostConfiguration ?? (applicationHostConfiguration = new Configuration(document.Root));
        }

        /// <summary>Writes every change made through this manager to the file.</summary>
        public void CommitChanges()
        {
            CheckDisposed();
            WithFile(ConfigurationFilePath, stream =>
            {
                // A site's state belongs to the server, not to the configuration: Start/Stop wrote
                // it to the file at once, possibly through another manager, so the file's state wins.
                if (stream.Length > 0)
                {
                    XDocument onDisk = XDocument.Load(stream);
                    foreach (XElement site in Section(document.Root, SitesPath).Elements("site"))
                    {
                        XElement stored = Section(onDisk.Root, SitesPath).Elements("site")
                            .FirstOrDefault(e => string.Equals((string)e.Attribute("name"), (string)site.Attribute("name"), StringComparison.OrdinalIgnoreCase));
                        if (stored?.Attribute("state") != null)
                            site.SetAttributeValue("state", (string)stored.Attribute("state"));
                    }
                }
                stream.SetLength(0);
                document.Save(stream);
            });
        }

        public void Dispose()
        {
            disposed = true;
        }

        private void CheckDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(ServerManager));
        }

        /// <summary>
        /// Start, Stop and Recycle act on the server at once, as IIS does, without waiting for
        /// CommitChanges: the new state is written into the file's copy of the element right away.
        /// An object that the file does not hold yet (added but not committed) can't be started.
        /// </summary>
        internal void SetState(string collectionPath, string elementName, string name, ObjectState state)
        {
            CheckDisposed();
            WithFile(ConfigurationFilePath, stream =>
            {
                XDocument onDisk = stream.Length == 0 ? NewDocument() : XDocument.Load(stream);
                XElement element = Section(onDisk.Root, collectionPath).Elements(elementName)
                    .FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
                if (element == null)
                    throw new InvalidOperationException($"The object '{name}' does not exist in the configuration; commit it first.");
                element.SetAttributeValue("state", state.ToString());
                stream.SetLength(0);
                onDisk.Save(stream);
            });
        }

        internal static string DefaultConfigurationFilePath()
        {
            string folder = Environment.GetEnvironmentVariable("IIS_CONFIG_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = ConfigurationManager.AppSettings["IisConfigDir"];
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IIS");
            return Path.Combine(folder, "applicationHost.config");
        }

        /// <summary>Returns the element at a slash-separated path under the parent, adding what is missing.</summary>
        internal static XElement Section(XElement parent, string path)
        {
            XElement current = parent;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XElement next = current.Element(part);
                if (next == null)
                {
                    next = new XElement(part);
                    current.Add(next);
                }
                current = next;
            }
            return current;
        }

        private static XDocument NewDocument()
        {
            return new XDocument(new XElement("configuration"));
        }

        private static XDocument Load(string path)
        {
            XDocument result = null;
            if (!File.Exists(path))
                return NewDocument();
            WithFile(path, stream => result = stream.Length == 0 ? NewDocument() : XDocument.Load(stream));
            return result;
        }

        /// <summary>Opens the file exclusively, so two processes never write it at once.</summary>
        private static void WithFile(string path, Action<FileStream> action)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            for (int attempt = 0; ; attempt++)
            {
                FileStream stream;
                try
                {
                    stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 50)
                {
                    Thread.Sleep(100);
                    continue;
                }
                using (stream)
                    action(stream);
                return;
            }
        }
    }
}
