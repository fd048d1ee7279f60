/*
 * Builds the module configuration from the database: each module with its description, each
 * module's features with their privileges, entities and data views, and each module's usages.
 * Features and usages for all module codes are fetched in two batch queries up front, while
 * AssignFeatrues still makes three queries per feature. ModuleConfig's WithFeatures and WithUsages
 * take no module code, so they are called right after that module's Add.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Configuration.DAL;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// DBCelloModuleConfigurator
    /// </summary>
    public class DBCelloModuleConfigurator : IModuleConfigurator
    {
        /// <summary>
        /// Configure
        /// </summary>
        /// <param name="moduleConfiguration">The module configuration.</param>
        public void Configure(ModuleConfig moduleConfiguration)
        {
            this.ReadFromDB(moduleConfiguration);
        }

        /// <summary>
        /// ReadFromDB
        /// </summary>
        /// <param name="moduleConfiguration">The module configuration.</param>
        public void ReadFromDB(ModuleConfig moduleConfiguration)
        {
            var celloConfigurationDAL = (ICelloConfigurationDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloConfigurationDAL));

            // Keys are module codes; they drive both batch queries and the loop below.
            Dictionary<string, Module> modules = celloConfigurationDAL.GetAllModules();

            string[] moduleCodes = modules.Keys.ToArray();

            Dictionary<string, Dictionary<string, Feature>> moduleFeatures;

            Dictionary<string, Dictionary<string, Usage>> moduleUsages;

            //Get All Module's Features.
            moduleFeatures = celloConfigurationDAL.GetFeatureByModuleIds(moduleCodes);

            //Get All Module's Usages.
            moduleUsages = celloConfigurationDAL.GetUsageByModuleIds(moduleCodes);

            foreach (KeyValuePair<string, Module> moduleDetails in modules)
            {
                // Registers the module under its code and name; the description is chained onto
                // the entry just added.
                moduleConfiguration.Add(moduleDetails.Key, moduleDetails.Value.ModuleName)
                 .WithDescription(moduleDetails.Value.Description);

                //Get respective module features and add it to the configuration.
                AssignFeatrues(moduleConfiguration, celloConfigurationDAL, moduleFeatures, moduleDetails.Key);

                // A null usage result, or a module missing from it, leaves that module without
                // usages.
                if (moduleUsages != null && moduleUsages.ContainsKey(moduleDetails.Key))
                {
                    foreach (var usage in moduleUsages[moduleDetails.Key].Values)
                    {
                        // WithUsages is called once per usage, and each callback adds a single
                        // usage.
                        moduleConfiguration.WithUsages(u =>
                        {
                            // Database values override the defaults UsageConfig.Add gives (type
                            // BLOCKUSAGE, threshold 10, no invoicing). Threshold and invoicing are
                            // always overwritten, but an empty name or type keeps its default
                            // because those With methods ignore empty strings.
                            u.Add(usage.UsageCode)
                                .WithName(usage.UsageName)
                                .WithTypeCode(usage.UsageTypeCode)
                                .WithTypeName(usage.UsageTypeName)
                                .WithThreshold(usage.Threshold)
                                .WithGenerateInvoice(usage.CanGenerateInvoice);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// AssignFeatrues
        /// </summary>
        /// <param name="moduleConfiguration">The module configuration.</param>
        /// <param name="celloConfigurationDAL">The cello configuration dal.</param>
        /// <param name="moduleFeatures">The module features.</param>
        /// <param name="moduleCode">The module code.</param>
        private static void AssignFeatrues(ModuleConfig moduleConfiguration, ICelloConfigurationDAL celloConfigurationDAL, Dictionary<string, Dictionary<string, Feature>> moduleFeatures, string moduleCode)
        {
            // A null feature result, or a module missing from it, gives that module no features.
            if (moduleFeatures == null || !moduleFeatures.ContainsKey(moduleCode))
            {
                return;
            }

            foreach (Feature feature in moduleFeatures[moduleCode].Values)
            {
                // Each query gets a one-element code array so its results belong to this feature
                // alone; that is three DAL round trips per feature.
                string[] featureCodes = new string[] { feature.FeatureCode };

                Dictionary<string, Model.DataManagement.EntityMetaData> entityDetails = celloConfigurationDAL.GetAllEntityMetaData(featureCodes);

                Dictionary<string, NorbeVex.Model.AccessControlManagement.Privilege> privilegeDetails = celloConfigurationDAL.GetPrivilegeDetailsByFeatureIds(featureCodes);

                List<NorbeVex.Model.ViewManagement.DataView> dataviewDetails = celloConfigurationDAL.GetDataViews(featureCodes.ToList());

                // The three result sets fetched above are captured by the nested callbacks below.
                moduleConfiguration.WithFeatures(f =>
                {
                    f.Add(feature.FeatureCode).WithName(feature.FeatureName)
                        .WithPrivileges(fp =>
                        {
                            // Null or empty lookups leave the feature with no privileges; entities
                            // and data views below follow the same pattern.
                            if (privilegeDetails != null && privilegeDetails.Count > 0)
                            {
                                foreach (NorbeVex.Model.AccessControlManagement.Privilege privilege in privilegeDetails.Values)
                                {
                                    fp.Add(privilege.Id).WithName(privilege.Name).WithDescription(privilege.Description);
                                }
                            }
                        })
                        .WithEntities(fe =>
                        {
                            if (entityDetails != null && entityDetails.Count > 0)
                            {
                                foreach (Model.DataManagement.EntityMetaData entity in entityDetails.Values)
                                {
                                    // Only the entity identifier is linked to the feature.
                                    fe.Add(entity.EntityIdentifier);
                                }
                            }
                        })
                        .WithDataViews(fd =>
                        {
                            if (dataviewDetails != null && dataviewDetails.Count > 0)
                            {
                                dataviewDetails.ForEach(d =>
                                {
                                    // Data views are linked by their string DataViewID, the same
                                    // key DBCelloDataViewConfigurator registers them under.
                                    fd.Add(d.DataViewID);
                                });
                            }
                        });
                });
            }
        }
    }
}
