using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.MasterData;

namespace NorbeVex.ServiceContracts.MasterData
{
    /// <summary>
    /// Provide service contract to Country Services
    /// </summary>
    [ServiceContract]
    public interface ICountryService
    {
        /// <summary>
        /// To Get All Country
        /// </summary>
        /// <returns>List of Country</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllCountry")]
        List<Country> GetAllCountry();

        /// <summary>
        /// To Get Country Name by Id
        /// </summary>
        /// <param name="countryId"></param>
        /// <returns>string</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetCountryName/{countryId}")]
        string GetCountryName(string countryId);
    }
}
