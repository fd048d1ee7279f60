using System.Collections.Generic;

using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Library;

using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.ServiceProxies.AccessControlManagement
{
    /// <summary>
    /// access the feature for role service object to perform role feature related operations
    /// </summary>
    public static class FeatureProxy
    {
        /// <summary>
        /// Saves the features to role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="featureCodes">The feature codes.</param>
        public static void SaveFeaturesToRole(string roleId, string tenantId, string[] featureCodes)
        {
            IFeatureService feature = (IFeatureService)ServiceLocator.GetServiceImplementation(typeof(IFeatureService));
            // This saves the feature codes for a role in a tenant. The gateway does not interpret
            // the codes.
            feature.SaveFeaturesToRole(roleId, tenantId, featureCodes);
        }

        /// <summary>
        /// Updates the features to role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="features">The feature codes.</param>
        public static void UpdateFeaturesToRole(string roleId, string tenantId, string[] features)
        {
            IFeatureService feature = (IFeatureService)ServiceLocator.GetServiceImplementation(typeof(IFeatureService));
            // This has the same signature as SaveFeaturesToRole but calls a different service
            // method.
            feature.UpdateFeaturesToRole(roleId, tenantId, features);
        }

        /// <summary>
        /// Adds the feature to role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleFeature">The roleFeature</param>
        /// <returns></returns>
        public static string AddFeatureToRole(string tenantCode, RoleFeature roleFeature)
        {
            IFeatureService feature = (IFeatureService)ServiceLocator.GetServiceImplementation(typeof(IFeatureService));
            // This overload takes a tenant code, where the other methods here take a tenant id.
            return (feature.AddFeatureToRole(tenantCode, roleFeature));
        }

        /// <summary>
        /// Updates the role feature.
        /// </summary>
        /// <param name="roleFeature">The role feature.</param>
        public static void UpdateRoleFeature(RoleFeature roleFeature)
        {
            IFeatureService featureService = (IFeatureService)ServiceLocator.GetServiceImplementation(typeof(IFeatureService));
            // The role feature is forwarded as given.
            featureService.UpdateRoleFeature(roleFeature);
        }

        /// <summary>
        /// Gets the features for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>return the feature list</returns>
        public static Dictionary<string, RoleFeature> GetFeaturesForRole(string roleId, string tenantId)
        {
            IFeatureService feature = (IFeatureService)ServiceLocator.GetServiceImplementation(typeof(IFeatureService));

            // The features come back in a dictionary keyed by string.
            return feature.GetFeaturesForRole(roleId, tenantId);
        }


        /// <summary>
        /// Deletes the features for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="featureCodes">The feature codes.</param>
        public static void DeleteFeaturesForRole(string roleId, string tenantId, string[] featureCodes)
        {
            IFeatureService feature = (IFeatureService)ServiceLocator.GetServiceImplementation(typeof(IFeatureService));
            // The codes are forwarded as given.
            feature.DeleteFeaturesForRole(roleId, tenantId, featureCodes);
        }

    }
}
