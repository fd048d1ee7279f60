/*
 * Serves the country list from the cache when it has entries, and otherwise loads it from the
 * country DAL and fills the cache; country names are looked up through that same list.
 * GetCountryName depends on GetAllCountry for the cache-miss path, so both read the same cached
 * copies.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel.Activation;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.MasterData;
using NorbeVex.ServiceContracts.MasterData;
using NorbeVex.DAL.MasterData;

namespace NorbeVex.Services.MasterData
{
    /// <summary>
    /// Service Class for CountryService . Interacts with the DAL class
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class CountryService : ICountryService
    {
        /// <summary>
        /// Gets all country.
        /// </summary>
        /// <returns>List of Country Entities</returns>
        public List<Country> GetAllCountry()
        {
            try
            {
                // The cache helper hands back a List, so this cast succeeds on a hit; a null or
                // empty result counts as a miss and falls through to the DAL.
                List<Country> countries = CountryCacheService.GetCountriesFromCache() as List<Country>;

                if (countries != null
                    && countries.Count > 0)
                {
                    return countries;
                }

                countries = DALImplementationFactory.Resolve<ICountryDAL>().GetAllCountry();

                CountryCacheService.AddCountriesToCache(countries);


                // The caller gets the DAL's own list while the cache holds separate copies, so
                // changes to this result do not reach the cache.
                return countries;
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while getting country details", exception);
            }
        }

        /// <summary>
        /// Gets the country name.
        /// </summary>
        /// <param name="countryId">The NorbeVex.Services.MasterData.CountryService+countryId</param>
        /// <returns>System.String</returns>
        public string GetCountryName(string countryId)
        {
            List<Country> countries = CountryCacheService.GetCountriesFromCache() as List<Country>;

            if (countries == null || countries.Count == 0)
            {
                countries = GetAllCountry();
            }

            if (countries != null)
            {
                // Returns the name of the first country whose CountryId equals the argument, or
                // null when none match, for example for an id absent from the list.
                Country country = countries.Where(x => x.CountryId == countryId).FirstOrDefault();

                return country == null ? null : country.Name;
            }
            else return null;
        }
    }
}
