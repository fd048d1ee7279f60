/*
 * Manages which features a role holds within a tenant and keeps the role's privileges in step with
 * those features. Each public method first guards its arguments, then resolves
 * IAccessControlService through ServiceLocator and checks the needed privileges before any data
 * access, and wraps DbException in FeatureException. Saving or adding features looks up the
 * privileges mapped to them and hands these to AddRolePrivilege, which keeps only those the
 * tenant's license grants. Deleting removes the mapped privileges from the role before the
 * role-feature rows. UpdateFeaturesToRole composes GetFeaturesForRole, DeleteFeaturesForRole and
 * SaveFeaturesToRole, so each of their own checks runs again.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;

using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Model.LicenseManagement;
using System.ServiceModel.Activation;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Lets the WCF service run under ASP.NET compatibility mode when the host enables it, without
    /// requiring that mode.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class FeatureService : IFeatureService
    {

        /// <summary>
        /// Saves the features for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="featureCodes">The feature codes.</param>
        /// <exception cref="System.UnauthorizedAccessException">
        /// Permission to access Save Role Feature is denied.
        /// </exception>
        public void SaveFeaturesToRole(string roleId, string tenantId, string[] featureCodes)
        {
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("tenantId", tenantId);
            // An empty feature array is rejected here, which is why UpdateFeaturesToRole calls
            // this method only when it has at least one feature.
            Guard.NullOrEmptyEnumerable("featureCodes", featureCodes);

            IAccessControlService accessService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Both privileges are required; lacking either one throws before any data is read or
            // written.
            if (!accessService.CheckPrivilege(PrivilegeConstants.AddRoleFeature) || !accessService.CheckPrivilege(PrivilegeConstants.UpdateRoleFeature))
                throw new UnauthorizedAccessException("Permission to access Save Role Feature is denied.");

            try
            {
                //Build Feature List
                List<RoleFeature> roleFeatureList = new List<RoleFeature>();
                // One RoleFeature is built per code, all sharing the same role and tenant;
                // duplicate codes in the input give duplicate entries, and the whole list goes to
                // the DAL in one call.
                foreach (string featureId in featureCodes)
                {
                    RoleFeature roleFeature = new RoleFeature
                    {
                        RoleId = roleId,
                        TenantId = tenantId,
                        FeatureId = featureId
                    };

                    roleFeatureList.Add(roleFeature);
                }

                //Saves Feature for role
                IFeatureDAL featureDAL = (IFeatureDAL)DALImplementationFactory.GetDALImplementation(typeof(IFeatureDAL));
                // Feature rows are saved first; the privilege lookup and AddRolePrivilege below
                // run only after this call returns.
                featureDAL.SaveFeaturesToRole(roleFeatureList);

                //Save Privileges for role
                string[] privilegeIds = featureDAL.GetPrivilegesForFeatures(featureCodes);
                // Privileges outside the tenant's license are dropped inside AddRolePrivilege, so
                // a feature can end up saved with fewer role privileges than it maps to.
                AddRolePrivilege(roleId, tenantId, privilegeIds);
            }
            catch (DbException exception)
            {
                // Only DbException is wrapped; a FeatureException from AddRolePrivilege and any
                // other exception type pass through as thrown.
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while saving role feature details for role Identifier :{0}, tenant Identifier : {1}", roleId, tenantId), exception);
            }
        }

        /// <summary>
        /// Updates the features for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="features">The features.</param>
        /// <exception cref="System.UnauthorizedAccessException">
        /// Permission to access Save Role Feature is denied.
        /// </exception>
        public void UpdateFeaturesToRole(string roleId, string tenantId, string[] features)
        {
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("tenantId", tenantId);

            IAccessControlService accessService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Add, update and delete privileges are all demanded up front because the method may
            // both remove and save; GetFeaturesForRole below also demands ViewRoleFeature, so a
            // caller without it fails there.
            if (!accessService.CheckPrivilege(PrivilegeConstants.AddRoleFeature) || !accessService.CheckPrivilege(PrivilegeConstants.UpdateRoleFeature) ||
                !accessService.CheckPrivilege(PrivilegeConstants.DeleteRoleFeature))
                throw new UnauthorizedAccessException("Permission to access Save Role Feature is denied.");

            try
            {
                //Get Already Assigned Features
                Dictionary<string, RoleFeature> roleFeatures = this.GetFeaturesForRole(roleId, tenantId);

                //Get The List of Features to be removed
                List<string> removableFeatures = new List<string>();
                List<string> newFeatures = null;
                // A null or empty features array leaves newFeatures null, sending control to the
                // branch that removes every existing assignment.
                if (features != null && features.Count() > 0)
                    newFeatures = features.ToList<string>();
                if (newFeatures != null && newFeatures.Count > 0)
                {
                    if (roleFeatures != null && roleFeatures.Count > 0)
                    {
                        List<RoleFeature> roleFeatureList = roleFeatures.Values.ToList<RoleFeature>();
                        foreach (RoleFeature roleFeature in roleFeatureList)
                        {
                            // Worked example: existing features A and B, requested B and C, so
                            // only A is marked for removal; B and C both go on to
                            // SaveFeaturesToRole, so B is passed again alongside C.
                            if (!newFeatures.Contains(roleFeature.FeatureId))
                                removableFeatures.Add(roleFeature.FeatureId);
                        }
                    }
                }
                else if (roleFeatures != null && roleFeatures.Count > 0)
                {
                    // No features requested: every existing assignment is removed and nothing is
                    // saved afterwards.
                    List<RoleFeature> roleFeatureList = roleFeatures.Values.ToList<RoleFeature>();
                    foreach (RoleFeature roleFeature in roleFeatureList)
                    {
                        removableFeatures.Add(roleFeature.FeatureId);
                    }
                }

                //Remove Unused Privileges
                if (removableFeatures != null && removableFeatures.Count > 0)
                    this.DeleteFeaturesForRole(roleId, tenantId, removableFeatures.ToArray<string>());

                //Save New Features and Privileges
                if (features != null && features.Count() > 0)
                    this.SaveFeaturesToRole(roleId, tenantId, features);
            }
            catch (DbException exception)
            {
                // Nested calls already wrap their own DbException as FeatureException, which
                // passes through this catch unchanged.
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while updating role feature details for role Identifier :{0}, tenant Identifier : {1}", roleId, tenantId), exception);
            }
        }

        /// <summary>
        /// Adds the feature to role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleFeature">The role feature.</param>
        public string AddFeatureToRole(string tenantCode, RoleFeature roleFeature)
        {
            #region Parameter Valiadtion

            // TenantId on roleFeature is not checked here; the tenant is taken from tenantCode
            // instead.
            Guard.Null("roleFeature", roleFeature);

            Guard.NullOrEmpty("roleFeature", roleFeature.FeatureId, true);
            Guard.NullOrEmpty("roleFeature", roleFeature.RoleId, true);
            Guard.NullOrEmpty("tenantId", tenantCode);

            #endregion

            #region Access Permission Check

            IAccessControlService accessService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessService.CheckPrivilege(PrivilegeConstants.AddRoleFeature))
                throw new UnauthorizedAccessException("Permission to access Add Role Feature is denied.");

            #endregion

            try
            {
                IFeatureDAL featureDAL = (IFeatureDAL)DALImplementationFactory.GetDALImplementation(typeof(IFeatureDAL));

                // The duplicate check runs before the insert; a true result skips the insert
                // entirely.
                bool duplicateStatus = featureDAL.CheckDuplicateRoleFeature(tenantCode, roleFeature);

                // The DataException thrown for a duplicate is not a DbException, so the catch
                // below does not wrap it and callers receive it directly.
                if (!duplicateStatus)
                {
                    string featureId = featureDAL.AddFeatureToRole(tenantCode, roleFeature);

                    // A null or empty identifier from the insert counts as failure and is raised
                    // as FeatureException with no inner exception.
                    if (string.IsNullOrEmpty(featureId))
                    {
                        string message = string.Format(CultureInfo.InvariantCulture, "Role Feature is not inserted successfully. Role Identifier :{0}, Feature Identifier : {1}", roleFeature.RoleId, roleFeature.FeatureId);
                        throw new FeatureException(message, null);
                    }

                    //Save Privileges for role
                    string[] featureCodes = new string[] { roleFeature.FeatureId };
                    // Same privilege flow as SaveFeaturesToRole, applied to a single feature.
                    string[] privilegeIds = featureDAL.GetPrivilegesForFeatures(featureCodes);
                    AddRolePrivilege(roleFeature.RoleId, tenantCode, privilegeIds);

                    // The identifier produced by the DAL insert is returned only after the role
                    // privileges have been added.
                    return featureId;
                }

                else
                    throw new System.Data.DataException(string.Format(CultureInfo.InvariantCulture, "Feature Identifier : {0} is avilable for Role Identifier : {1} and Tenant Identifier : {2}", roleFeature.FeatureId, roleFeature.RoleId, tenantCode));
            }
            catch (DbException dbException)
            {
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while adding role feature details for Role Identifier : {0} , Tenant Identifier : {1}", roleFeature.RoleId, roleFeature.TenantId), dbException);
            }

        }

        /// <summary>
        /// Updates the role feature.
        /// </summary>
        /// <param name="roleFeature">The role feature.</param>
        /// <exception cref="System.UnauthorizedAccessException">
        /// Permission to access Update Role Feature is denied.
        /// </exception>
        public void UpdateRoleFeature(RoleFeature roleFeature)
        {
            #region Parameter Validation

            Guard.Null("roleFeature", roleFeature);

            Guard.NullOrEmpty("roleFeature", roleFeature.FeatureId, true);
            Guard.NullOrEmpty("roleFeature", roleFeature.RoleId, true);
            // Unlike AddFeatureToRole, the tenant here comes from the RoleFeature itself.
            Guard.NullOrEmpty("tenantId", roleFeature.TenantId, true);

            #endregion

            #region Access Permission Check

            IAccessControlService accessService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessService.CheckPrivilege(PrivilegeConstants.UpdateRoleFeature))
                throw new UnauthorizedAccessException("Permission to access Update Role Feature is denied.");

            #endregion

            try
            {
                IFeatureDAL featureDAL = (IFeatureDAL)DALImplementationFactory.GetDALImplementation(typeof(IFeatureDAL));

                // Only the role-feature row is updated; role privileges are not recalculated here.
                featureDAL.UpdateRoleFeature(roleFeature);
            }
            catch (DbException dbException)
            {
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while updating role feature details for Role Identifier : {0} , Tenant Identifier : {1}", roleFeature.RoleId, roleFeature.TenantId), dbException);
            }
        }

        /// <summary>
        /// Gets the features for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <exception cref="System.UnauthorizedAccessException">
        /// Permission to access View Role Feature is denied.
        /// </exception>
        public Dictionary<string, RoleFeature> GetFeaturesForRole(string roleId, string tenantId)
        {
            #region Parameter Validation

            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("tenantId", tenantId);

            #endregion

            #region Access Permission Check

            IAccessControlService accessService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Reads need ViewRoleFeature, a requirement UpdateFeaturesToRole inherits through its
            // call to this method.
            if (!accessService.CheckPrivilege(PrivilegeConstants.ViewRoleFeature))
                throw new UnauthorizedAccessException("Permission to access View Role Feature is denied.");

            #endregion

            try
            {
                IFeatureDAL featureDAL = (IFeatureDAL)DALImplementationFactory.GetDALImplementation(typeof(IFeatureDAL));

                // The dictionary comes straight from the DAL and may be null or empty, which
                // UpdateFeaturesToRole checks for.
                return featureDAL.GetFeaturesForRole(roleId, tenantId);
            }
            catch (DbException dbException)
            {
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while getting role feature details for Role Identifier : {0} , Tenant Identifier : {1}", roleId, tenantId), dbException);
            }
        }

        /// <summary>
        /// Deletes the feature for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="featureCodes">The feature codes.</param>
        /// <exception cref="System.UnauthorizedAccessException">
        /// Permission to access Delete Role Feature is denied.
        /// </exception>
        public void DeleteFeaturesForRole(string roleId, string tenantId, string[] featureCodes)
        {
            #region Parameter Validation

            // Feature codes are validated before the identifiers, so an empty code array fails
            // first.
            Guard.NullOrEmptyEnumerable("featureCodes", featureCodes);
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmpty("tenantId", tenantId);

            #endregion

            #region Access Permission Check

            IAccessControlService accessService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessService.CheckPrivilege(PrivilegeConstants.DeleteRoleFeature))
                throw new UnauthorizedAccessException("Permission to access Delete Role Feature is denied.");

            #endregion

            try
            {
                IFeatureDAL featureDAL = (IFeatureDAL)DALImplementationFactory.GetDALImplementation(typeof(IFeatureDAL));

                // The privileges mapped to these features are removed from the role first, then
                // the role-feature rows themselves.
                string[] privilegeIds = featureDAL.GetPrivilegesForFeatures(featureCodes);

                IPrivilegeService privilegeService = (IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService));

                // Every mapped privilege is removed with no license filter, unlike the add path
                // through AddRolePrivilege.
                privilegeService.DeletePrivilegesForRole(tenantId, roleId, privilegeIds);

                featureDAL.DeleteFeaturesForRole(roleId, tenantId, featureCodes);
            }
            catch (DbException dbException)
            {
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting role feature details for Role Identifier : {0} , Tenant Identifier : {1}", roleId, tenantId), dbException);
            }
        }

        /// <summary>
        /// Adds the role privilege.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="privilegeIds">The privileges.</param>
        private static void AddRolePrivilege(string roleId, string tenantId, string[] privilegeIds)
        {
            // Runs only after features are stored; failures from the license or privilege service
            // are rewrapped as FeatureException, while other exception types, including
            // DbException, propagate to the caller's own catch.
            try
            {
                //Get Tenant Privileges based on License
                ILicenseService licenseService = (ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService));
                TenantLicense tenantLicenseDetail = licenseService.GetTenantLicense(tenantId);


                List<string> licensePrivileges = new List<string>();
                // Licensed privilege identifiers are the keys of LicensePrivilegeDetails; a
                // missing license or an empty map leaves the list empty, so nothing is added.
                if (tenantLicenseDetail != null && tenantLicenseDetail.LicensePrivilegeDetails != null && tenantLicenseDetail.LicensePrivilegeDetails.Count > 0)
                    licensePrivileges = tenantLicenseDetail.LicensePrivilegeDetails.Keys.ToList<string>();

                //If Privilege is assigned for tenant in License, then add "FeatureRolePrivilege" for the role
                if (licensePrivileges != null && licensePrivileges.Count > 0 && privilegeIds != null &&
                    privilegeIds.Count() > 0)
                {
                    List<RolePrivilege> roleprivileges = new List<RolePrivilege>();
                    // Worked example: privilegeIds P1, P2 and P3 with licensed keys P1 and P3
                    // yield RolePrivilege entries for P1 and P3 only; P2 is dropped without error.
                    foreach (string privilegeId in privilegeIds)
                    {
                        if (licensePrivileges.Contains(privilegeId))
                        {
                            RolePrivilege roleprivilege = new RolePrivilege
                            {
                                PrivilegeId = privilegeId,
                                RoleId = roleId,
                                TenantId = tenantId
                            };

                            roleprivileges.Add(roleprivilege);
                        }
                    }

                    //Save Privileges for role
                    if (roleprivileges != null && roleprivileges.Count > 0)
                    {
                        IPrivilegeService privilegeService = (IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService));
                        // All filtered privileges are added for the tenant in one call; none is
                        // added when the filter leaves nothing.
                        privilegeService.AddPrivilegesToRole(tenantId, roleprivileges);
                    }
                }
            }
            catch (LicenseException licenseException)
            {
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while adding role privilege details for tenant Identifier : {0} and role Identifier : {1}", tenantId, roleId), licenseException);
            }
            catch (PrivilegeException privilegeException)
            {
                throw new FeatureException(string.Format(CultureInfo.InvariantCulture, "Exception while adding role privilege details for tenant Identifier : {0} and role Identifier : {1}", tenantId, roleId), privilegeException);
            }
        }
    }
}
