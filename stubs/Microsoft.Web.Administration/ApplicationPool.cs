// Stand-in for the application pools of Microsoft.Web.Administration (IIS configuration), which
// NuGet does not serve. Each pool wraps its element of the ServerManager's file.
using System;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1,
    }

    public enum StartMode
    {
        OnDemand = 0,
        AlwaysRunning = 1,
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4,
    }

    public sealed class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement element) : base(element, "add")
        {
        }

        /// <summary>Adds a pool of that name; a name in use throws.</summary>
        public ApplicationPool Add(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A pool needs a name.", nameof(name));
            if (FindByAttribute("name", name) != null)
                throw new InvalidOperationException($"Cannot add duplicate collection entry: a pool named '{name}' exists.");
            var element = new XElement("add", new XAttribute("name", name));
            Element.Add(element);
            return Wrap(element);
        }

        internal override ApplicationPool Wrap(XElement element) => new ApplicationPool(element);
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
        }

        public string Name
        {
            get => GetString("name");
            set => SetAttributeValue("name", value);
        }

        public string ManagedRuntimeVersion
        {
            // A pool without this attribute gives null here, while Microsoft.Web.Administration
            // returns the default that its schema sets.
            get => GetString("managedRuntimeVersion");
            set => SetAttributeValue("managedRuntimeVersion", value);
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            get => GetEnum("managedPipelineMode", ManagedPipelineMode.Integrated);
            set => SetAttributeValue("managedPipelineMode", value);
        }

        public StartMode StartMode
        {
            get => GetEnum("startMode", StartMode.OnDemand);
            set => SetAttributeValue("startMode", value);
        }

        /// <summary>
        /// Reading this adds an empty processModel element when none exists, and CommitChanges then
        /// saves it, while Microsoft.Web.Administration reads defaults without changing the file.
        /// </summary>
        public ApplicationPoolProcessModel ProcessModel => new ApplicationPoolProcessModel(Child("processModel"));
    }

    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XElement element) : base(element)
        {
        }

        public ProcessModelIdentityType IdentityType
        {
            get => GetEnum("identityType", ProcessModelIdentityType.ApplicationPoolIdentity);
            set => SetAttributeValue("identityType", value);
        }
    }
}
