/*
 * Serves strings and streams from the resources embedded in the executing assembly, through one
 * ResourceManager shared by all instances. GetResourceString puts a lock-guarded static cache
 * keyed by resource name in front of the manager. The culture-taking GetString and both GetStream
 * overloads go straight to the ResourceManager. Flush swaps in an empty cache, so later
 * GetResourceString calls read the resources again.
 */
namespace NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text;

    using NorbeVex.Library;

    /// <summary>
    /// Reads strings and streams embedded in this assembly under the
    /// NorbeVex.AuthServer.Core.Resources base name.
    /// </summary>
    [DebuggerStepThrough]
    public class EmbeddedResourceProvider : IAuthServerResourceProvider
    {
        #region Constructors

        public EmbeddedResourceProvider()
        {
            if(resourceManager == null)
            {
                // Only the first instance builds the shared manager; the resourceKey of any later
                // instance is never used.
                resourceManager = new ResourceManager(this.resourceKey, Assembly.GetExecutingAssembly());
            }

            if (_resources == null || _resources.Count < 1)
            {
                _resources = new Dictionary<string, string>();
            }
        }

        #endregion

        #region Fields

        private static ResourceManager resourceManager;
        private readonly string resourceKey = "NorbeVex.AuthServer.Core.Resources";
        private static Dictionary<string, string> _resources;
        private static readonly object _resourcesLock = new object();

        #endregion

        #region Methods

        public string GetResourceString(string key)
        {
            lock (_resourcesLock)
            {
            // check if exists in dictionary first
            if (_resources.ContainsKey(key))
            {
                return _resources[key];
            }

            // else, find it from ResX and store it in dictionary
            var resxString = EmbeddedResourceProvider.resourceManager.GetString(key);
            // Entries are keyed by name alone, so the cached value is the one resolved for the
            // current UI culture of the first caller; a missing key stores and returns null.
            _resources.Add(key, resxString);

            return resxString;
            }
        }

        public string GetString(string name, CultureInfo culture)
        {
            return EmbeddedResourceProvider.resourceManager.GetString(name, culture);
        }

        public UnmanagedMemoryStream GetStream(string name)
        {
            return EmbeddedResourceProvider.resourceManager.GetStream(name);
        }

        public UnmanagedMemoryStream GetStream(string name, CultureInfo culture)
        {
            return EmbeddedResourceProvider.resourceManager.GetStream(name, culture);
        }

        public void Flush()
        {
            // Only the name-keyed cache is reset; the ResourceManager and the resource sets it has
            // loaded stay as they are.
            EmbeddedResourceProvider._resources = new Dictionary<string, string>();
        }

        #endregion
    }
}
