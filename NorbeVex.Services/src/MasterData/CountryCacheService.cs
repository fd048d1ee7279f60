/*
 * Keeps the country list in the shared cache under the key "Countries", copying entries both on
 * the way in and on the way out. Because only copies are stored and only copies are returned, a
 * caller that edits a country it received cannot change what later callers read from the cache.
 */
using NorbeVex.Library;
using NorbeVex.Model.MasterData;
using System.Collections.Generic;

namespace NorbeVex.Services.MasterData
{
    class CountryCacheService
    {
        internal static void AddCountriesToCache(List<Country> countries)
        {
            // A null or empty list is never cached, so an empty result from the data source leaves
            // the cache untouched.
            if (countries == null
                || countries.Count < 1)
            {
                return;
            }

            List<Country> cloneCountries = new List<Country>();

            foreach (Country country in countries)
            {
                cloneCountries.Add(CloneCountry(country));
            }

            CelloCacheManager.AddToCache("Countries", cloneCountries);
        }

        internal static IList<Country> GetCountriesFromCache()
        {
            List<Country> countries = CelloCacheManager.GetData("Countries") as List<Country>;

            if (countries != null)
            {
                List<Country> cloneCountries = new List<Country>();

                foreach(Country country in countries)
                {
                    cloneCountries.Add(CloneCountry(country));
                }

                return cloneCountries;
            }

            // Reached when the cache holds nothing under the key, or an entry that is not a List
            // of Country, so this returns null.
            return countries;
        }

        private static Country CloneCountry(Country sourceCountry)
        {
            // Null entries are copied as nulls, so the list keeps its length and order.
            if(sourceCountry == null)
            {
                return null;
            }

            return new Country {
                CountryId = sourceCountry.CountryId,
                CreatedBy = sourceCountry.CreatedBy,
                CreatedOn = sourceCountry.CreatedOn,
                Name = sourceCountry.Name,
                Status = sourceCountry.Status,
                UpdatedBy = sourceCountry.UpdatedBy,
                UpdatedOn = sourceCountry.UpdatedOn
            };
        }
    }
}
