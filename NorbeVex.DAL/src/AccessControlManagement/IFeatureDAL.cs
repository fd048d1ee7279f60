using System.Collections.Generic;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// Data access layer for the Feature
    /// </summary>
    public interface IFeatureDAL
    {

        /// <summary>
        /// Saves the features to role.
        /// </summary>
        /// <param name="roleFeatures">The role features.</param>
        void SaveFeaturesToRole(List<RoleFeature> roleFeatures);

        /// <summary>
        /// Adds the feature to role.
        /// </summary>
        /// <param name="tenantCode">Tenant ID</param>
        /// <param name="roleFeature">Role Feature</param>
        string AddFeatureToRole(string tenantCode, RoleFeature roleFeature);

        /// <summary>
        /// Checks the duplicate role feature.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleFeature">The role feature.</param>
        /// <returns>
        /// 	<c>true</c> if [has duplicate role feature] [the specified tenant id]; otherwise, <c>false</c>.
        /// </returns>
        bool CheckDuplicateRoleFeature(string tenantId, RoleFeature roleFeature);

        /// <summary>
        /// Updates the role feature.
        /// </summary>
        /// <param name="roleFeature">The role feature.</param>
        void UpdateRoleFeature(RoleFeature roleFeature);


        /// <summary>
        /// Get all the privileges for the given features
        /// </summary>
        /// <param name="featureCodes">Feature id list</param>
        /// <returns>Privileges</returns>
        string[] GetPrivilegesForFeatures(string[] featureCodes);

        /// <summary>
        /// Gets the features for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Dictionary of RoleFeature</returns>
        Dictionary<string, RoleFeature> GetFeaturesForRole(string roleId, string tenantId);

        /// <summary>
        /// Deletes the features for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="featureCodes">The feature codes.</param>
        void DeleteFeaturesForRole(string roleId, string tenantId, string[] featureCodes);
    }
}
