/*
 * Fetches the country list by resolving ICountryService through ServiceLocator on each call and
 * returning the service's list unchanged.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.MasterData;
using NorbeVex.ServiceContracts.MasterData;

namespace NorbeVex.ServiceProxies.MasterData
{
    public static class CountryProxy
    {
        public static List<Country> GetAllCountry()
        {
            var countryService = (ICountryService)ServiceLocator.GetServiceImplementation(typeof(ICountryService));

            return countryService.GetAllCountry();
        }

    }
}
