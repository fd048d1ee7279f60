using NorbeVex.Model.SettingsManagement;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Tenant settings are read, updated and deleted per tenant, optionally narrowed to one
    /// attribute set or attribute. The overloads of GetTenantSettings and
    /// DeleteTenantSettingsByAttribute each carry an explicit OperationContract Name, because WCF
    /// rejects two operations with the same name in one contract. Those names are part of the SOAP
    /// contract, so renaming one breaks existing clients. DeleteTenantSettingsByAttribute appears
    /// twice on the same route text: the single-attribute form is bound to DELETE, and the array
    /// form is bound to POST with a wrapped body. It is the HTTP method that keeps the two apart,
    /// so both must keep distinct verbs. ValidateConnectionString takes the connection string as a
    /// route segment. Any slash, question mark or other reserved character in it must be escaped by
    /// the caller, or the route will not match.
    /// </summary>
    [ServiceContract]
    public interface ITenantSettingsService
    {
        /// <summary>
        /// Gets the tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name="GetTenantSettings")]
        [WebGet(UriTemplate = "/GetTenantSettings/{tenantId}")]
        TenantSetting GetTenantSettings(string tenantId);

        /// <summary>
        /// Gets the tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetTenantSettingsByTenantIDandAttributeSetId")]
        [WebGet(UriTemplate = "/GetTenantSettingsByTenantIDandAttributeSetId/{tenantId}/{attributeSetId}")]
        TenantSetting GetTenantSettings(string tenantId, string attributeSetId);

        /// <summary>
        /// Updates the tenant settings.
        /// </summary>
        /// <param name="tenantSetting">The tenant setting.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantSettings")]
        void UpdateTenantSettings(TenantSetting tenantSetting);

        /// <summary>
        /// Deletes the tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/PermanentDeleteTenantSettings/{tenantId}")]
        void PermanentDeleteTenantSettings(string tenantId);

        /// <summary>
        /// Permanents the delete tenant setting by attribute set.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteTenantSettingsByAttributeSet/{tenantId}/{attributeSetId}")]
        void DeleteTenantSettingsByAttributeSet(string tenantId, string attributeSetId);

        /// <summary>
        /// Deletes the tenant settings by attribute.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeId">The attribute id.</param>
        [OperationContract(Name="DeleteTenantSettingsByAttribute")]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteTenantSettingsByAttribute/{tenantId}/{attributeId}")]
        void DeleteTenantSettingsByAttribute(string tenantId, string attributeId);


        /// <summary>
        /// Deletes the tenant settings by attribute.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeIds">The array of attribute ids.</param>
        [OperationContract(Name = "DeleteTenantSettingsByAttributes")]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteTenantSettingsByAttribute", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteTenantSettingsByAttribute(string tenantId, string[] attributeIds);

        /// <summary>
        /// Validates the connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        [OperationContract(Name="ValidateConnectionString")]
        [WebGet(UriTemplate = "/ValidateConnectionString/{connectionString}/{provider}")]
        bool ValidateConnectionString(string connectionString, string provider);
        /// <summary>
        /// Get all TenantSetting By Attribute Id
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <returns>Dictionary<TenantId, TenantSetting></returns>
        [OperationContract(Name="GetAllTenantSettingByAttributeId")]
        [WebGet(UriTemplate = "/GetAllTenantSettingByAttributeId/{attributeId}")]
        Dictionary<string, TenantSetting> GetAllTenantSettingByAttributeId(string attributeId);

        /// <summary>
        /// Gets All Tenant Settings By AttributeId And Value
        /// </summary>
        /// <param name="attributeId">The Attribute Id.</param>
        /// <param name="attributeValue">The AttributeValue</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllTenantSettingsByAttributeIdAndValue/{attributeId}/{attributeValue}")]
        Dictionary<string, TenantSetting> GetAllTenantSettingsByAttributeIdAndValue(string attributeId,string attributeValue);        
    }
}
