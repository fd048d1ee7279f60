// Stand-in for Enterprise Library's NameTypeConfigurationElement (Microsoft.Practices.EnterpriseLibrary.Common.Configuration):
// an element naming the class to build in its "type" attribute. Attributes that the element's class
// declares no property for are kept in Attributes for the object built from it.
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class NameTypeConfigurationElement : NamedConfigurationElement
    {
        private const string typeProperty = "type";

        private readonly NameValueCollection attributes = new NameValueCollection();

        public NameTypeConfigurationElement()
        {
        }

        public NameTypeConfigurationElement(string name, Type type)
            : base(name)
        {
            Type = type;
        }

        [ConfigurationProperty(typeProperty, IsRequired = true)]
        public string TypeName
        {
            get { return (string)this[typeProperty]; }
            set { this[typeProperty] = value; }
        }

        public Type Type
        {
            get { return System.Type.GetType(TypeName, true); }
            set { TypeName = value.AssemblyQualifiedName; }
        }

        public NameValueCollection Attributes
        {
            get { return attributes; }
        }

        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            attributes[name] = value;
            return true;
        }

        /// <summary>
        /// Sets the property the element's class declares for the key, or else the loose attribute.
        /// </summary>
        internal void SetValue(string key, string value)
        {
            ConfigurationProperty property = Properties[key];
            if (property == null)
                attributes[key] = value;
            else
                this[property] = property.Converter.ConvertFromInvariantString(value);
        }
    }
}
