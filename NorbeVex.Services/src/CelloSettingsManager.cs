using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.SqlDAL;

namespace NorbeVex.Services
{
    /// <summary>
    /// All methods provides static methods for accesing Cello App Settings
    /// </summary>
    public static class CelloSettingsManager
    {
        const string _cacheKey = "CelloSettingsCacheKey";

        /// <summary>
        /// Gets all application setting parameters.
        /// </summary>
        /// <returns></returns>
        public static IDictionary<string, string> GetAllProductSettings()
        {
            // A missing entry or a cached value of another type both read as null and trigger a
            // reload from the database.
            var dictionary = CelloCacheManager.GetData(_cacheKey) as Dictionary<string, string>;
            
            if (dictionary == null)
            {
                var productSettingsDal = new ProductSettingsDal();
                // Whatever GetSettings returns is cached as is, including an empty dictionary, so
                // later calls do not reread the database.
                dictionary = productSettingsDal.GetSettings();
            	
                CelloCacheManager.AddToCache(_cacheKey, dictionary);
            }
            
            return dictionary;
        }

        /// <summary>
        /// Gets the application setting parameter.
        /// </summary>
        /// <param name="key">The application setting key.</param>
        public static string GetProductSetting(string key)
        {
            var settings = GetAllProductSettings();
            // A missing key yields null instead of throwing, so callers must check for null.
            if (settings == null || !settings.ContainsKey(key))
                return null;

            return settings[key];
        }

        public static string CommonApiKey
        {
            get
            {
                return GetProductSetting("CommonApiKey");
            }
        }
    }
}
