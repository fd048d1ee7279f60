using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Provides the tenant level password expiry day setting
    /// </summary>
    [ServiceContract]
    public interface ITenantPasswordExpirySettingService
    {
        /// <summary>
        /// Returns the number of days before a password expires for the given tenant. The tenant id
        /// comes from the route segment, so it travels as a string and must not contain a slash.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPasswordExpirationDays/{tenantId}")]
        int GetPasswordExpirationDays(string tenantId);

        /// <summary>
        /// Setup expiration days for given tenant
        /// </summary>
        /// <param name="expirationDays">Expiration days. If <=0, then defaut expiry days considered</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SetupPasswordExpiry", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool SetupPasswordExpiry(int expirationDays, string tenantId);
    }
}
