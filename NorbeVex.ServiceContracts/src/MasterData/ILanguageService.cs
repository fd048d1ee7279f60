using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.MasterData;

namespace NorbeVex.ServiceContracts.MasterData
{
    /// <summary>
    /// Provide service contract to Language Services
    /// </summary>
    [ServiceContract]
    public interface ILanguageService
    {
        /// <summary>
        /// To Get All Languages
        /// </summary>
        /// <returns>Language List</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllLanguages")]
        List<Language> GetAllLanguages();
    }
}
