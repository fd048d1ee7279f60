using System.Collections.Generic;

using NorbeVex.Model.MasterData;



namespace NorbeVex.DAL.MasterData
{
    /// <summary>
    /// ICountry DAL
    /// </summary>
    public interface ICountryDAL
    {
        /// <summary>
        /// Gets all country.
        /// </summary>
        /// <returns></returns>
        List<Country> GetAllCountry();
    }
}
