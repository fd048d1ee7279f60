using NorbeVex.Model.AccessControlManagement;
using System.Collections.Generic;
using System.ServiceModel;


namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// These operations carry no WebGet or WebInvoke attributes, so unlike the privilege operations
    /// they cannot be called over plain HTTP.
    /// </summary>
    [ServiceContract]
    public interface IFeatureService
    {
        [OperationContract]
        void SaveFeaturesToRole(string roleId, string tenantId, string[] featureCodes);       

        /// <summary>
        /// This takes a tenant code rather than the tenant identifier the other operations use.
        /// </summary>
        [OperationContract]
        string AddFeatureToRole(string tenantCode, RoleFeature roleFeature);

        [OperationContract]
        void UpdateRoleFeature(RoleFeature roleFeature);

        [OperationContract]
        Dictionary<string, RoleFeature> GetFeaturesForRole(string roleId, string tenantId);

        /// <summary>
        /// Delete the features those are given with given role
        /// </summary>
        /// <param name="roleId">Role Identifier</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <param name="featureCodes">The feature identifier which needs to be removed</param>
        [OperationContract]
        void DeleteFeaturesForRole(string roleId, string tenantId, string[] featureCodes);

        /// <summary>
        /// Parameter names become message element names, so renaming one breaks existing callers.
        /// </summary>
        [OperationContract]
        void UpdateFeaturesToRole(string roleId, string tenantId, string[] features);
    }

}
