// Stand-in for the configuration element types of Microsoft.Web.Administration (IIS configuration),
// which NuGet does not serve: each element wraps one XML element of the ServerManager's file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        /// <summary>The attribute's text as stored; setting null removes it.</summary>
        public object this[string attributeName]
        {
            // Gives the stored text, or null when the attribute is absent, in this stub.
            // Microsoft.Web.Administration returns the value in its schema type, such as a bool or
            // an enum's number, gives the schema default for an absent attribute and throws for a
            // name its schema lacks.
            get => GetAttributeValue(attributeName);
            set => SetAttributeValue(attributeName, value);
        }

        internal object GetAttributeValue(string attributeName)
        {
            return (string)Element.Attribute(attributeName);
        }

        internal void SetAttributeValue(string attributeName, object value)
        {
            Element.SetAttributeValue(attributeName, Format(value));
        }

        internal string GetString(string attributeName) => (string)Element.Attribute(attributeName);

        internal TEnum GetEnum<TEnum>(string attributeName, TEnum defaultValue) where TEnum : struct
        {
            string text = GetString(attributeName);
            return text != null && Enum.TryParse(text, true, out TEnum value) ? value : defaultValue;
        }

        internal byte[] GetBytes(string attributeName)
        {
            string hex = GetString(attributeName);
            if (string.IsNullOrEmpty(hex))
                return null;
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return bytes;
        }

        /// <summary>The child element of that name, added when missing.</summary>
        internal XElement Child(string name)
        {
            XElement child = Element.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                Element.Add(child);
            }
            return child;
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case bool flag:
                    return flag ? "true" : "false";
                case byte[] bytes:
                    return bytes.Length == 0 ? null : string.Concat(bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
                case Enum enumValue:
                    return enumValue.ToString();
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }

    /// <summary>A collection of like child elements (sites, bindings, pools ...) of one XML element.</summary>
    public abstract class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement
    {
        private readonly string itemName;

        internal ConfigurationElementCollectionBase(XElement element, string itemName) : base(element)
        {
            this.itemName = itemName;
        }

        /// <summary>A new element of this collection's kind, not yet in it.</summary>
        public T CreateElement()
        {
            return Wrap(new XElement(itemName));
        }

        public T Add(T element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (element.Element.Parent != null)
                throw new InvalidOperationException("The element already belongs to a collection.");
            Element.Add(element.Element);
            return element;
        }

        public void Remove(T element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (element.Element.Parent != Element)
                throw new ArgumentException("The element is not in this collection.", nameof(element));
            element.Element.Remove();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Element.Elements(itemName).Select(Wrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal XElement FindByAttribute(string attributeName, string value)
        {
            return Element.Elements(itemName)
                .FirstOrDefault(e => string.Equals((string)e.Attribute(attributeName), value, StringComparison.OrdinalIgnoreCase));
        }

        internal abstract T Wrap(XElement element);
    }

    /// <summary>A section such as system.webServer/security/authentication/anonymousAuthentication.</summary>
    public sealed class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element) : base(element)
        {
        }
    }

    /// <summary>The configuration of the server (applicationHost.config), with its location paths.</summary>
    public sealed class Configuration
    {
        private readonly XElement root;

        internal Configuration(XElement root)
        {
            this.root = root;
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            // Any path yields a section here, and the elements it lacks are added to the document,
            // while Microsoft.Web.Administration throws for a section its schema does not declare.
            return new ConfigurationSection(ServerManager.Section(root, sectionPath));
        }

        /// <summary>The section as set for one site (or site/path), kept under &lt;location path="..."&gt;.</summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            if (string.IsNullOrEmpty(locationPath))
                return GetSection(sectionPath);
            XElement location = root.Elements("location")
                .FirstOrDefault(e => string.Equals((string)e.Attribute("path"), locationPath, StringComparison.OrdinalIgnoreCase));
            if (location == null)
            {
                location = new XElement("location", new XAttribute("path", locationPath));
                root.Add(location);
            }
            return new ConfigurationSection(ServerManager.Section(location, sectionPath));
        }
    }
}
