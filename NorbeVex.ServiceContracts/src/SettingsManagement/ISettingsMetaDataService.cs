using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.SettingsManagement;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Service Contract for SettingsMetaData
    /// </summary>
    [ServiceContract]
    public interface ISettingsMetaDataService
    {

        /// <summary>
        /// Gets the settings meta data.
        /// </summary>
        /// <returns></returns>
        [OperationContract(Name = "GetSettingsMetaData")]
        SettingsMetaData GetSettingsMetaData();

        /// <summary>
        /// Gets the settings meta data by tenant code.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetSettingsMetaDataByTenantCode")]
        SettingsMetaData GetSettingsMetaData(string tenantCode);
    }
}
