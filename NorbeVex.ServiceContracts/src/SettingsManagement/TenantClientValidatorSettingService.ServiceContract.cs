using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Provides the client validator setting.
    /// </summary>
    [ServiceContract]
    public interface ITenantClientValidatorSettingService
    {
        /// <summary>
        /// Saves the Custom validator setting.
        /// </summary>
        /// <param name="secretKey">The secret key.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SaveClientValidatorSetting", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void SaveClientValidatorSetting(string secretKey, string tenantId);

        /// <summary>
        /// Gets the Decrpyt Custom validator secret key.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetDecrpytClientValidatorSecretKey/{tenantId}")]
        string GetDecrpytClientValidatorSecretKey(string tenantId);

        /// <summary>
        /// Gets the Custom validator secret key.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetClientValidatorSecretKey/{tenantId}")]
        string GetClientValidatorSecretKey(string tenantId);
    }
}
