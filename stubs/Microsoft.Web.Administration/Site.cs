// Stand-in for the sites, bindings and applications of Microsoft.Web.Administration (IIS
// configuration), which NuGet does not serve. Each wraps its element of the ServerManager's file.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4,
    }

    /// <summary>The flags of an https binding.</summary>
    [Flags]
    public enum SslFlags
    {
        None = 0,
        Sni = 1,
        CentralCertStore = 2,
    }

    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        private readonly ServerManager manager;

        internal SiteCollection(ServerManager manager, XElement element) : base(element, "site")
        {
            this.manager = manager;
        }

        /// <summary>The site of that name, or null.</summary>
        public new Site this[string name]
        {
            get
            {
                XElement element = FindByAttribute("name", name);
                return element == null ? null : Wrap(element);
            }
        }

        /// <summary>
        /// Adds a site with an https binding on bindingInformation ("address:port:host") that uses
        /// the certificate of that hash in that store, and a root application at physicalPath.
        /// </summary>
        public Site Add(string name, string bindingInformation, string physicalPath, byte[] certificateHash, string certificateStoreName, SslFlags sslFlags)
        {
            Site site = Add(name, physicalPath);
            Binding binding = site.Bindings.CreateElement();
            binding.Protocol = "https";
            binding.BindingInformation = bindingInformation;
            binding.CertificateHash = certificateHash;
            binding.CertificateStoreName = certificateStoreName;
            binding.SslFlags = sslFlags;
            site.Bindings.Add(binding);
            return site;
        }

        private Site Add(string name, string physicalPath)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A site needs a name.", nameof(name));
            if (this[name] != null)
                throw new InvalidOperationException($"Cannot add duplicate collection entry: a site named '{name}' exists.");
            long id = Element.Elements("site").Select(e => (long?)e.Attribute("id") ?? 0).DefaultIfEmpty(0).Max() + 1;
            // The state attribute written here is no part of IIS's configuration. In this stub it
            // is what State reads and what Start and Stop rewrite, so a new site reads as Started
            // before any commit.
            var element = new XElement("site",
                new XAttribute("name", name),
                new XAttribute("id", id.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("state", ObjectState.Started.ToString()),
                new XElement("application", new XAttribute("path", "/"),
                    new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath ?? string.Empty))),
                new XElement("bindings"));
            Element.Add(element);
            return Wrap(element);
        }

        internal override Site Wrap(XElement element) => new Site(manager, element);
    }

    public sealed class Site : ConfigurationElement
    {
        private readonly ServerManager manager;

        internal Site(ServerManager manager, XElement element) : base(element)
        {
            this.manager = manager;
        }

        public string Name
        {
            get => GetString("name");
            set => SetAttributeValue("name", value);
        }

        public BindingCollection Bindings => new BindingCollection(Child("bindings"));

        public ApplicationCollection Applications => new ApplicationCollection(this);

        /// <summary>
        /// Reading this, or reading an application's pool name that falls back to it, adds an empty
        /// applicationDefaults element to the document, while Microsoft.Web.Administration changes
        /// nothing on a read.
        /// </summary>
        public ApplicationDefaults ApplicationDefaults => new ApplicationDefaults(Child("applicationDefaults"));

        /// <summary>
        /// This stub reads the state from the document, with Stopped when the attribute is absent,
        /// while Microsoft.Web.Administration asks the running server for the site's state.
        /// </summary>
        public ObjectState State => GetEnum("state", ObjectState.Stopped);

        /// <summary>
        /// Start and Stop only rewrite the state attribute in the file here, while
        /// Microsoft.Web.Administration starts or stops the site on the server.
        /// </summary>
        public ObjectState Start() => ChangeState(ObjectState.Started);

        public ObjectState Stop() => ChangeState(ObjectState.Stopped);

        private ObjectState ChangeState(ObjectState state)
        {
            manager.SetState(ServerManager.SitesPath, "site", Name, state);
            SetAttributeValue("state", state);
            return state;
        }
    }

    public sealed class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        internal BindingCollection(XElement element) : base(element, "binding")
        {
        }

        internal override Binding Wrap(XElement element) => new Binding(element);
    }

    public sealed class Binding : ConfigurationElement
    {
        internal Binding(XElement element) : base(element)
        {
        }

        public string Protocol
        {
            get => GetString("protocol");
            set => SetAttributeValue("protocol", value);
        }

        /// <summary>"address:port:host", e.g. "*:443:" (all addresses, port 443, any host name).</summary>
        public string BindingInformation
        {
            get => GetString("bindingInformation");
            set => SetAttributeValue("bindingInformation", value);
        }

        /// <summary>The hash (thumbprint bytes) of the certificate of an https binding, or null.</summary>
        public byte[] CertificateHash
        {
            get => GetBytes("certificateHash");
            set => SetAttributeValue("certificateHash", value);
        }

        public string CertificateStoreName
        {
            get => GetString("certificateStoreName");
            set => SetAttributeValue("certificateStoreName", value);
        }

        public SslFlags SslFlags
        {
            get => GetEnum("sslFlags", SslFlags.None);
            set => SetAttributeValue("sslFlags", value);
        }

        /// <summary>The address and port of BindingInformation; "*" (or empty) is any address.</summary>
        public IPEndPoint EndPoint
        {
            get
            {
                string info = BindingInformation ?? string.Empty;
                int hostColon = info.LastIndexOf(':');
                int portColon = hostColon > 0 ? info.LastIndexOf(':', hostColon - 1) : -1;
                if (portColon < 0)
                    return null;
                string address = info.Substring(0, portColon).Trim('[', ']');
                int port = int.Parse(info.Substring(portColon + 1, hostColon - portColon - 1), CultureInfo.InvariantCulture);
                return new IPEndPoint(address == "*" || address.Length == 0 ? IPAddress.Any : IPAddress.Parse(address), port);
            }
        }
    }

    public sealed class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        private readonly Site site;

        internal ApplicationCollection(Site site) : base(site.Element, "application")
        {
            this.site = site;
        }

        internal override Application Wrap(XElement element) => new Application(site, element);
    }

    public sealed class Application : ConfigurationElement
    {
        private readonly Site site;

        internal Application(Site site, XElement element) : base(element)
        {
            this.site = site;
        }

        /// <summary>The application's pool; without one of its own, the site's default, else DefaultAppPool.</summary>
        public string ApplicationPoolName
        {
            get => GetString("applicationPool") ?? site.ApplicationDefaults.ApplicationPoolName ?? "DefaultAppPool";
            set => SetAttributeValue("applicationPool", value);
        }
    }

    public sealed class ApplicationDefaults : ConfigurationElement
    {
        internal ApplicationDefaults(XElement element) : base(element)
        {
        }

        public string ApplicationPoolName
        {
            get => GetString("applicationPool");
            set => SetAttributeValue("applicationPool", value);
        }
    }
}
