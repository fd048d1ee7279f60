/*
 * Builds the serializer named in application configuration. GetSerializer reads the
 * SerializerProvider section on every call, looks up the provider entry keyed DefaultProvider, and
 * creates its type by assembly and type name through Activator. It then casts the result to
 * ISerializer. It returns null when either the section or the entry is absent. Both static fields
 * are overwritten on each call, so every call creates a new instance and the static serializer
 * field holds the latest one.
 */
using System;
using System.Linq;
using System.Configuration;
using NorbeVex.Library.Configuration;
using NorbeVex.Library;


namespace NorbeVex.Library.Tracking
{
  public static class SerializationFactory
    {
        #region Private Members

        /// <summary>
        /// Serializer interface
        /// </summary>
        private static ISerializer serializer;
		
		private static string sectionName = "SerializerProvider";
        /// <summary>
        /// Provider configuration
        /// </summary>
        private static ProviderConfiguration providerConfiguration;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the serializer configured in the config file
        /// </summary>
        /// <returns>return the proper serializer</returns>
        public static ISerializer GetSerializer()
        {
            providerConfiguration = (ProviderConfiguration)ConfigurationManager.GetSection(sectionName);
            if (providerConfiguration == null)
            {
                return null;
            }

            Configuration.Provider provider = providerConfiguration.Provider.Get("DefaultProvider");
            if (provider == null)
            {
                return null;
            }
            string namespaceName = provider.Assembly;
            string className = provider.Type;
            // The two-string overload treats the first argument as an assembly name and returns an
            // ObjectHandle, and Unwrap yields the created object.
            object classInstance = Activator.CreateInstance(namespaceName,className).Unwrap();

            if (classInstance == null)
            {
                throw new ArgumentException("Serializer should derive from ISerializer");
            }

            // If the configured type does not implement ISerializer, this cast throws
            // InvalidCastException.
            serializer = (ISerializer)classInstance;

            return serializer;
        }

        #endregion
    }
}
