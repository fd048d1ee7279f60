/*
 * Answers query-builder lookups for a tenant by combining the license service, the extended-schema
 * data layer and the data management service, each resolved on demand through ServiceLocator or
 * DALImplementationFactory. Entity metadata is derived in a chain: licensed modules for the
 * tenant, then the features of those modules, then their feature codes, which select the
 * extendable entity metadata. Several methods return null rather than throwing when a license or
 * metadata record is missing, so callers must check for null.
 */
#region

using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.ServiceModel;
using System.Transactions;
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.LicenseManagement;

#endregion

namespace NorbeVex.QueryBuilderLibrary.Services
{
    
    public class EntityService : IEntityService
    {
        #region EntityService Members

        /// <summary>
        /// Method to get the license packge modules and featres for te tenant.
        /// </summary>
        /// <param name="tenantId"> tenantId</param>
        /// <returns>list of modules and features</returns>
        public Dictionary<string, Module> GetLicensePackageModulesForTenant(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            ILicenseService service = (ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService));

            TenantLicense licence = service.GetTenantLicense(tenantId);

            // A missing license, a missing module map and an empty map are all reported as null,
            // so this method never returns an empty dictionary.
            if (licence == null || licence.LicenseModuleDetails == null ||
                licence.LicenseModuleDetails.Count < 1)
                return null;

            return licence.LicenseModuleDetails;
        }

        /// <summary>
        /// This method return the linked tabel ExtenedEnitity Item values
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="tenantId"></param>
        /// <param name="referenceIds"></param>
        /// <returns>list of EntityRow values</returns>
        public Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(string entityName, string tenantId, string[] referenceIds)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("tenantId", tenantId);

            // Only DbException is wrapped in QueryBuilderException, keeping the original as the
            // inner exception; failures of other types, including those from the factory,
            // propagate unchanged.
            try
            {
                IExtendedSchemaDAL dalInstance = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));
                return dalInstance.GetExtendedEntityRows(entityName, tenantId, referenceIds);
            }
            catch (System.Data.Common.DbException dbe)
            {
                throw new QueryBuilderException(string.Format("Exception while getting Extended Entity Rows."), (Exception)dbe);
            }
        }

        /// <summary>
        /// Method to get the meta data about entity.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Entity meta data</returns>
        public Dictionary<string, EntityMetaData> GetEntityMetaDataForTenant(string tenantId)
        {
            // Reuses the license lookup, so tenantId is guarded there and an unlicensed tenant
            // also yields null here.
            Dictionary<string, Module> allLicensedModulesAndFeatures = this.GetLicensePackageModulesForTenant(tenantId);
            if (allLicensedModulesAndFeatures == null)
                return null;
            // The module map's keys serve as module ids; modules keyed "M1" and "M2" give the
            // array {"M1","M2"}.
            string[] moduleIds = new string[allLicensedModulesAndFeatures.Keys.Count];
            allLicensedModulesAndFeatures.Keys.CopyTo(moduleIds, 0);

            Dictionary<string, Dictionary<string, Feature>> featuresForSelectedModule =
                ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).GetFeatureByModuleIds(moduleIds);

            Dictionary<string, Feature> allFeatures = new Dictionary<string, Feature>();
            // Only the per-module feature maps in the values are used; the outer keys are ignored.
            foreach (Dictionary<string, Feature> dictionaryEntry in featuresForSelectedModule.Values)
            {
                foreach (Feature feature in dictionaryEntry.Values)
                {
                    // Add throws ArgumentException when a FeatureCode repeats, for example when
                    // two modules return the same feature, so codes must be unique across all
                    // licensed modules.
                    allFeatures.Add(feature.FeatureCode, feature);
                }
            }
            // Modules with features F1, F2 and F3 give {"F1","F2","F3"}.
            string[] tenantFeatureCodes = new string[allFeatures.Keys.Count];
            allFeatures.Keys.CopyTo(tenantFeatureCodes, 0);
            
            // The data management service's result is returned as is.
            return ((IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService))).GetAllEntityMetaDataIsExtendable(tenantFeatureCodes);

            
        }

        /// <summary>
        /// Get schema table name and connection string name for an entity
        /// </summary>
        /// <param name="entityIdentifier">entity identifier</param>
        /// <param name="tenantIdentifier">tenant identifier</param>
        /// <returns>schema table name and connection string</returns>
        public Tuple<string, string> GetSchemaTableAndConnectionStringForEntity(string entityIdentifier, string tenantIdentifier)
        {
            Guard.NullOrEmpty("entityIdentifier", entityIdentifier);
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);

            EntityMetaData entityMetaData = ((IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService))).GetEntityMetaData(entityIdentifier, tenantIdentifier);

            // Metadata without an entity identifier or a schema table name counts as not found;
            // the connection string name is not checked and may be null or empty in the result.
            if (entityMetaData == null || string.IsNullOrEmpty(entityMetaData.EntityIdentifier) || string.IsNullOrEmpty(entityMetaData.SchemaTableName))
            {
                return null;
            }

            // Item1 holds the schema table name and Item2 the connection string name.
            return new Tuple<string, string>(entityMetaData.SchemaTableName, entityMetaData.EntitySchemaTableConnectionStringName);
        }
        #endregion
    }
}
