using System;
using NorbeVex.EL.Common.Configuration;
using System.Configuration;

namespace NorbeVex.Services
{
    /// <summary>
    /// Represents the <see cref="ProcessorProviderData"/> in the application configuration.
    /// </summary>
    public class ProcessorProviderData : NamedConfigurationElement
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorProviderData"/> class.
        /// </summary>
        public ProcessorProviderData()
        {

        }
        #endregion


        /// <summary>
        /// Gets or sets the type of the processor provider.
        /// </summary>
        /// <value>The type.</value>
        [ConfigurationProperty("type", IsKey = true)]
        public string Type
        {
            // Type is the key of the element, so each configured type name may appear only once
            // within a collection.
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }

        /// <summary>
        /// Gets or sets the assembly of the processor provider.
        /// </summary>
        /// <value>The assembly.</value>
        [ConfigurationProperty("assembly")]
        public string Asembly
        {
            // The assembly name is passed to Activator.CreateInstance together with Type to create
            // the provider.
            get { return (string)this["assembly"]; }
            set { this["assembly"] = value; }
        }
    }
}
