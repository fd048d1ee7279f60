/*
 * Answers read-only queries about modules, features, privileges, entities, usages, data views and
 * services. It does this by walking the shared configuration held in CelloConfigurator's
 * ModuleConfiguration, EntityConfiguration and DataViewConfiguration on every call. Per module,
 * FeatureConfig.Features maps a feature key to a tuple: privileges keyed by id in Item1, entity
 * names in Item2 and data view ids in Item3. FeatureConfig.DictFeatures maps the same keys to
 * Feature objects. Many results pass through BinaryCloneUtility.Clone, while privilege, module,
 * service and field lookups return the configured instances themselves. The service lookups write
 * computed ModuleDetails and FeatureDetails back onto the configured Service objects, so that work
 * is done once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.ViewManagement;
namespace NorbeVex.Configuration
{
    /// <summary>
    /// Keeps no fields; each method reads CelloConfigurator afresh, so results follow whatever that
    /// configuration holds at the time of the call.
    /// </summary>
    public class CelloConfigurationManager
    {
        public Dictionary<string, Module> GetAllModules()
        {
            Dictionary<string, Model.LicenseManagement.Module> modules = new Dictionary<string, Model.LicenseManagement.Module>();
            // Loops over the feature configuration rather than Modules, so a module with no
            // feature entry is never returned. Every feature key must also exist in Modules, or
            // the indexer throws KeyNotFoundException.
            foreach (var modulePair in CelloConfigurator.ModuleConfiguration.Features)
            {
                Module m = CelloConfigurator.ModuleConfiguration.Modules[modulePair.Key];
                modules.Add(modulePair.Key, NorbeVex.Library.BinaryCloneUtility.Clone(m));
                // GetFeatures returns null for a module with no features, so FeatureDetails on a
                // returned module can be null.
                modules[modulePair.Key].FeatureDetails = GetFeatures(modulePair.Key);
            }

            // An empty feature configuration is treated as an error instead of producing an empty
            // dictionary, so callers never see zero modules from this method.
            if (modules.Count < 1)
                throw new CelloConfigurationException("No Modules are configured");

            return modules;
        }

        public Dictionary<string, Feature> GetFeatures(string moduleId)
        {
            if (CelloConfigurator.ModuleConfiguration.Features.ContainsKey(moduleId))
            {
                Dictionary<string, Feature> features = new Dictionary<string, Feature>();
                // Keys come from FeatureConfig.Features, but the Feature objects are read from
                // DictFeatures below. Both maps must hold the same keys, or the DictFeatures
                // indexer throws KeyNotFoundException.
                List<string> keysList = CelloConfigurator.ModuleConfiguration.Features[moduleId].Features.Select(f => f.Key).ToList();

                // ToList never yields null, so in practice this tests the count. A module with
                // zero features falls through to the same log-and-null path as an unknown module.
                if (keysList != null && keysList.Count > 0)
                {
                    foreach (string key in keysList)
                    {
                        Feature feature = CelloConfigurator.ModuleConfiguration.Features[moduleId].DictFeatures[key];
                        features.Add(key, NorbeVex.Library.BinaryCloneUtility.Clone(feature));
                    }
                    return features;
                }
            }
            LogService.Write("No features found configured for the module " + moduleId);
            return null;
        }

        public Dictionary<string, Dictionary<string, Feature>> GetFeatures(string[] moduleIds)
        {
            // The query is deferred and runs when the loop starts. Modules not in the feature
            // configuration are dropped without a log entry per id.
            var moduleFeatures = from x in CelloConfigurator.ModuleConfiguration.Features
                                 where moduleIds.Contains(x.Key)
                                 select x.Value;

            Dictionary<string, Dictionary<string, Feature>> features = new Dictionary<string, Dictionary<string, Feature>>();
            foreach (var module in moduleFeatures)
            {
                foreach (var feature in module.DictFeatures.Values)
                {
                    // Groups by each feature's own FeatureModuleCode, not by the requested module
                    // key. For example, asking for {"M1","M2"} where M2 holds F9 whose
                    // FeatureModuleCode is "M1" gives a single outer key "M1" that contains F9.
                    if (!features.ContainsKey(feature.FeatureModuleCode))
                    {
                        features.Add(feature.FeatureModuleCode, new Dictionary<string, Feature>());
                    }
                    // A feature code already seen under the same module code keeps its first
                    // clone, and later duplicates are skipped.
                    if (!features[feature.FeatureModuleCode].ContainsKey(feature.FeatureCode))
                    {
                        features[feature.FeatureModuleCode].Add(feature.FeatureCode, NorbeVex.Library.BinaryCloneUtility.Clone(feature));
                    }
                }
            }
            // An empty result is logged but still returned as an empty dictionary, whereas the
            // single-module overload returns null.
            if (features.Count < 1)
                LogService.Write("No features found configured for the modules " + String.Join(",", moduleIds));
            return features;
        }

        /// <summary>
        /// Gets the entities.
        /// </summary>
        /// <param name="moduleId">The app id.</param>
        /// <returns></returns>
        public Dictionary<string, List<string>> GetFeatureEntities(string moduleId)
        {
            // Unknown modules give null after logging. A known module with no features gives an
            // empty dictionary.
            if (CelloConfigurator.ModuleConfiguration.Features.ContainsKey(moduleId))
            {
                FeatureConfig featureConfig = CelloConfigurator.ModuleConfiguration.Features[moduleId];

                Dictionary<string, List<string>> featureEntitiesLst = new Dictionary<string, List<string>>();
                foreach (var item in featureConfig.Features)
                {
                    // The lists placed in the result are the Item2 lists held by the
                    // configuration, not new lists, so adding to one changes the configured
                    // entities of that feature.
                    featureEntitiesLst.Add(item.Key, item.Value.Item2);
                }
                return featureEntitiesLst;
            }
            LogService.Write("No entities found for the Module " + moduleId);
            return null;
        }

        /// <summary>
        /// Gets the privileges.
        /// </summary>
        /// <param name="moduleId">The app id.</param>
        /// <returns></returns>
        public Dictionary<string, List<string>> GetFeaturePrivileges(string moduleId)
        {
            if (CelloConfigurator.ModuleConfiguration.Features.ContainsKey(moduleId))
            {
                FeatureConfig featureConfig = CelloConfigurator.ModuleConfiguration.Features[moduleId];
                Dictionary<string, List<string>> featurePrivilegesLst = new Dictionary<string, List<string>>();
                foreach (var item in featureConfig.Features)
                {
                    // Only the privilege ids (Item1 keys) are copied, into a new list per feature,
                    // so no Privilege object is handed out.
                    featurePrivilegesLst.Add(item.Key, item.Value.Item1.Keys.ToList());
                }
                return featurePrivilegesLst;
            }
            LogService.Write("No Privileges found for the Module " + moduleId);
            return null;
        }

        /// <summary>
        /// Gets the privileges by app ids.
        /// </summary>
        /// <param name="moduleIds">The module ids.</param>
        /// <returns></returns>
        public Dictionary<string, List<string>> GetPrivilegesByModuleIds(string[] moduleIds)
        {
            Dictionary<string, List<string>> modulePrivilegesLst = new Dictionary<string, List<string>>();

            // Ids missing from the feature configuration are skipped without logging, so the
            // result may hold fewer keys than moduleIds or none at all. An id listed twice makes
            // Add throw ArgumentException.
            foreach (var id in moduleIds)
            {
                if (CelloConfigurator.ModuleConfiguration.Features.ContainsKey(id))
                {
                    FeatureConfig featureConfig = CelloConfigurator.ModuleConfiguration.Features[id];
                    // Merges the privilege ids of every feature in the module and removes repeats.
                    // For example, F1 granting {P1,P2} and F2 granting {P2,P3} maps the module to
                    // [P1,P2,P3].
                    modulePrivilegesLst.Add(id, featureConfig.Features.SelectMany(x => x.Value.Item1.Keys.ToList()).Distinct().ToList());
                }
            }
            return modulePrivilegesLst;
        }

        /// <summary>
        /// Gets the entities by features.
        /// </summary>
        /// <param name="featureIds">The feature ids.</param>
        /// <returns></returns>
        public string[] GetEntitiesByFeatures(string[] featureIds)
        {
            // The outer Where keeps modules with at least one requested feature. The inner Where
            // then picks those features and flattens their Item2 entity lists. The deferred query
            // is walked again by Count() and by Distinct().
            var entities = CelloConfigurator.ModuleConfiguration.Features
                        .Where(m => m.Value.Features
                            .Any(f => featureIds.Contains(f.Key)))
                        .SelectMany(m => m.Value.Features
                            .Where(f => featureIds.Contains(f.Key))
                            .SelectMany(f => f.Value.Item2));

            // No matching feature, or matching features with only empty entity lists, gives null
            // rather than an empty array.
            if (entities != null && entities.Count() > 0)
            {
                return entities.Distinct().ToArray();
            }

            return null;
        }

        /// <summary>
        /// Gets the entities by feature.
        /// </summary>
        /// <param name="featureId">The feature id.</param>
        /// <returns></returns>
        public string[] GetEntitiesByFeatureId(string featureId)
        {
            // There is no Distinct here. If the same feature id is configured under two modules,
            // or its list repeats a name, the array keeps the repeats, unlike
            // GetEntitiesByFeatures.
            var entities = CelloConfigurator.ModuleConfiguration.Features
                .Where(m => m.Value.Features.ContainsKey(featureId))
                .SelectMany(m => m.Value.Features[featureId].Item2);

            if (entities != null && entities.Count() > 0)
            {
                return entities.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Gets the privileges by feature id.
        /// </summary>
        /// <param name="featureId">The feature id.</param>
        /// <returns></returns>
        public string[] GetPrivilegesByFeatureId(string featureId)
        {
            // Collects the privilege ids of featureId from every module that configures it. For
            // example, M1 with {P1,P2} and M2 with {P2} give [P1,P2] after Distinct.
            var privileges = CelloConfigurator.ModuleConfiguration.Features
             .Where(m => m.Value.Features.ContainsKey(featureId))
             .SelectMany(m => m.Value.Features[featureId].Item1.Keys);

            if (privileges != null && privileges.Count() > 0)
            {
                return privileges.Distinct().ToArray();
            }
            return null;
        }

        /// <summary>
        /// Gets the privileges by features.
        /// </summary>
        /// <param name="featureIds">The feature ids.</param>
        /// <returns></returns>
        public string[] GetPrivilegesByFeatures(string[] featureIds)
        {
            // Same shape as GetEntitiesByFeatures but flattens the privilege ids in Item1 instead
            // of entity names, across all modules and all requested features.
            IEnumerable<string> selectPrivileges = CelloConfigurator.ModuleConfiguration.Features
                       .Where(m => m.Value.Features.Any(f => featureIds.Contains(f.Key)))
                       .SelectMany(m => m.Value.Features.Where(f => featureIds.Contains(f.Key))
                       .SelectMany(f => f.Value.Item1.Keys));

            if (selectPrivileges != null && selectPrivileges.Count() > 0)
            {
                return selectPrivileges.Distinct().ToArray();
            }

            return null;
        }

        /// <summary>
        /// Gets the entity privileges.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        public string[] GetEntityPrivileges(string entityId)
        {
            string[] privileges = null;
            // Reads the entity configuration, not the feature tuples, so these are the privileges
            // declared on the entity itself.
            if (CelloConfigurator.EntityConfiguration.Entities.ContainsKey(entityId))
            {
                // An unknown entity, a null EntityPrivileges list and an empty list all leave
                // privileges null. Otherwise a new array is built from the list.
                privileges = (CelloConfigurator.EntityConfiguration.Entities[entityId].EntityPrivileges == null || CelloConfigurator.EntityConfiguration.Entities[entityId].EntityPrivileges.Count < 1) ? null : CelloConfigurator.EntityConfiguration.Entities[entityId].EntityPrivileges.ToArray();
            }

            if (privileges != null && privileges.Count() > 0)
            {
                return privileges;
            }

            return null;
        }

        /// <summary>
        /// Gets all features.
        /// </summary>
        /// <returns></returns>
        public string[] GetAllFeatures()
        {
            // Concatenates feature keys across modules with no Distinct, so a key configured under
            // two modules appears twice. An empty configuration gives an empty array, not null.
            return CelloConfigurator.ModuleConfiguration.Features
                .SelectMany(
                m => m.Value.Features.Keys
                    )
                .ToArray();
        }
        
        /// <summary>
        /// Gets the Usages.
        /// </summary>
        /// <param name="moduleId">The module id.</param>
        /// <returns></returns>
        public Dictionary<string, Usage> GetUsages(string moduleId)
        {
            // An unknown module gives null, while a known module with no usages gives an empty
            // dictionary.
            if (!CelloConfigurator.ModuleConfiguration.Usages.ContainsKey(moduleId))
            {
                return null;
            }
            Dictionary<string, Usage> usages = new Dictionary<string, Usage>();
            foreach (Usage usage in CelloConfigurator.ModuleConfiguration.Usages[moduleId].Usages.Values)
            {
                // Keys the result by each usage's UsageCode rather than by the key it is stored
                // under. Two usages sharing a UsageCode make Add throw ArgumentException.
                usages.Add(usage.UsageCode, NorbeVex.Library.BinaryCloneUtility.Clone(usage));
            }
            return usages;
        }

        /// <summary>
        /// Gets the Usages.
        /// </summary>
        /// <param name="moduleIds">The moduleids.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, Usage>> GetUsages(string[] moduleIds)
        {
            // Modules absent from the usage configuration are left out without notice, so callers
            // must not assume every requested id is a key. The result is never null.
            var moduleUsages = from x in CelloConfigurator.ModuleConfiguration.Usages
                               where moduleIds.Contains(x.Key)
                               select x;

            Dictionary<string, Dictionary<string, Usage>> usages = new Dictionary<string, Dictionary<string, Usage>>();
            foreach (var moduleUsage in moduleUsages)
            {
                // Each configured module key appears once in the query, so this Add cannot collide
                // even if moduleIds repeats an id.
                usages.Add(moduleUsage.Key, new Dictionary<string, Usage>());
                foreach (Usage usage in moduleUsage.Value.Usages.Values)
                {
                    usages[moduleUsage.Key].Add(usage.UsageCode, NorbeVex.Library.BinaryCloneUtility.Clone(usage));
                }
            }
            return usages;
        }


        /// <summary>
        /// Gets the entity metadata.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <returns></returns>
        public EntityMetaData GetEntityMetadata(string entityIdentifier)
        {
            Guard.NullOrEmpty("entityIdentifier", entityIdentifier, false);

            // Unknown identifiers return null. Found metadata goes through
            // BinaryCloneUtility.Clone before being returned.
            if (CelloConfigurator.EntityConfiguration.Entities.ContainsKey(entityIdentifier))
            {
                return NorbeVex.Library.BinaryCloneUtility.Clone(CelloConfigurator.EntityConfiguration.Entities[entityIdentifier]); 
            }

            return null;
        }

        /// <summary>
        /// Gets the entity metadata.
        /// </summary>
        /// <param name="entityIds">The entityids.</param>
        /// <returns>Dictionary of Entitymetadata</returns>
        public Dictionary<string, EntityMetaData> GetEntityMetadata(string[] entityIds)
        {
            Guard.Null("entityids", entityIds, false);
            // The filter runs over the configured entities, not over entityIds. Unknown ids are
            // dropped rather than mapped to null, and an id listed twice still yields one entry.
            return CelloConfigurator.EntityConfiguration.Entities.Where(e => entityIds.Contains(e.Key)).ToDictionary(k => k.Key, v => BinaryCloneUtility.Clone(v.Value));  
        }
        

        /// <summary>
        /// Gets the entity metadata by schema table name.
        /// </summary>
        /// <param name="schemaTableName">Name of the schema table.</param>
        /// <returns></returns>
        public EntityMetaData GetEntityMetadataBySchemaTableName(string schemaTableName)
        {
            Guard.NullOrEmpty("schemaTableName", schemaTableName, false);

            // string.Equals here is ordinal and case-sensitive, and entities with no
            // SchemaTableName are skipped before comparing. When several entities share a table
            // name, the first in the dictionary's enumeration order is returned.
            var entityMetaData = CelloConfigurator.EntityConfiguration.Entities.Where(e => !String.IsNullOrEmpty(e.Value.SchemaTableName) && e.Value.SchemaTableName.Equals(schemaTableName)).Select(e => e.Value);
            // Each FirstOrDefault call re-runs the deferred query over all entities.
            if (entityMetaData != null && entityMetaData.FirstOrDefault() != null)
            {
                return BinaryCloneUtility.Clone(entityMetaData.FirstOrDefault());
            }
           
            return null;
        }

        /// <summary>
        /// Fields the identifier exists.
        /// </summary>
        /// <param name="fieldId">The field id.</param>
        /// <returns></returns>
        public bool FieldIdentifierExists(string fieldId)
        {
            // Looks through the field keys of every entity, so true means the id exists under some
            // entity, not under a given one. Entities with null FieldsMetaData are skipped.
            return CelloConfigurator.EntityConfiguration.Entities.Any(e => e.Value.FieldsMetaData != null && e.Value.FieldsMetaData.ContainsKey(fieldId));
        }

        /// <summary>
        /// Checks the feature in module.
        /// </summary>
        /// <param name="featureId">The feature id.</param>
        /// <param name="moduleId">The module id.</param>
        /// <returns></returns>
        public bool CheckFeatureInModule(string featureId, string moduleId)
        {
            // The module test runs first, so an unknown module returns false instead of the
            // indexer throwing.
            if (CelloConfigurator.ModuleConfiguration.Features.ContainsKey(moduleId) && CelloConfigurator.ModuleConfiguration.Features[moduleId].Features.ContainsKey(featureId))
                    return true;
            return false;
        }

        /// <summary>
        /// Gets the data view metadata.
        /// </summary>
        /// <param name="dataViewId">The data view id.</param>
        /// <returns></returns>
        public DataViewMetaData GetDataViewMetadata(string dataViewId)
        {
            Guard.NullOrEmpty("dataViewId", dataViewId, false);

            if (CelloConfigurator.DataViewConfiguration.Views.ContainsKey(dataViewId))
            {
                // Returns the whole metadata entry, whereas GetDataView returns only its DataView
                // member.
                return BinaryCloneUtility.Clone(CelloConfigurator.DataViewConfiguration.Views[dataViewId]);
            }

            return null;
        }

        /// <summary>
        /// Gets the data view.
        /// </summary>
        /// <param name="dataViewId">The data view id.</param>
        /// <returns></returns>
        public DataView GetDataView(string dataViewId)
        {
            Guard.NullOrEmpty("dataViewId", dataViewId, false);
            if (CelloConfigurator.DataViewConfiguration.Views.ContainsKey(dataViewId))
            {
                return BinaryCloneUtility.Clone(CelloConfigurator.DataViewConfiguration.Views[dataViewId].DataView);
            }
            return null;
        }

        /// <summary>
        /// Gets the data views.
        /// </summary>
        /// <param name="featureCodes">The feature codes.</param>
        /// <returns></returns>
        public List<DataView> GetDataViews(string[] featureCodes)
        {
            Guard.Null("featureCodes", featureCodes, false);
            // Selects, across all modules, every feature entry whose key is in featureCodes.
            // Count() and the later SelectMany each re-run this deferred query.
            var configuredViews = CelloConfigurator.ModuleConfiguration.Features
                .Where(m => m.Value.Features.Any(f => featureCodes.Contains(f.Key)))
                .SelectMany(m => m.Value.Features.Where(f => featureCodes.Contains(f.Key)));

            if (configuredViews.Count() > 0)
            {
                // Item3 of each matching tuple lists data view ids, merged across features and
                // modules and deduplicated. For example, F1 listing {V1,V2} and F2 listing
                // {V2,V9}, with V9 not configured, gives the DataViews of V1 and V2 once each.
                string[] dataViews = configuredViews.SelectMany(f => f.Value.Item3).Distinct().ToArray();
                if (dataViews.Count() > 0)
                {
                    List<DataView> lstDataViews = new List<DataView>();
                    foreach (string dataViewId in dataViews)
                    {
                        // Ids with no configured view are skipped, so an empty list can be
                        // returned. Null means no feature matched or no matching feature listed
                        // any view.
                        if (CelloConfigurator.DataViewConfiguration.Views.ContainsKey(dataViewId))
                            lstDataViews.Add(BinaryCloneUtility.Clone(CelloConfigurator.DataViewConfiguration.Views[dataViewId].DataView));
                    }

                    return lstDataViews;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets all privileges.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Privilege> GetAllPrivileges()
        {
            // Returns the configured Privilege instances themselves. None passes through
            // BinaryCloneUtility.Clone, unlike the feature and entity lookups.
            Dictionary<string, Privilege> lstPrivileges = new Dictionary<string, Privilege>();

            foreach (var feature in CelloConfigurator.ModuleConfiguration.Features)
            {
                // The Where reads lstPrivileges lazily, so it only filters ids added for earlier
                // modules. Count() and ToList() both re-run the query before any privilege of this
                // module is added.
                IEnumerable<Privilege> privileges = feature.Value.Features.SelectMany(fp => fp.Value.Item1)
                    .Where(x => !lstPrivileges.ContainsKey(x.Key))
                    .Select(p => p.Value);

                if (privileges != null && privileges.Count() > 0)
                {
                    privileges.ToList().ForEach(delegate(Privilege p)
                    {
                        // Needed because a privilege granted by two features of the same module
                        // appears twice in the list built above. The first instance met is kept.
                        if (!lstPrivileges.ContainsKey(p.Id))
                            lstPrivileges.Add(p.Id, p);
                    });
                }
            }

            return lstPrivileges;
        }

        /// <summary>
        /// Searches the privilege.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public Dictionary<string, Privilege> SearchPrivileges(string value)
        {
            Dictionary<string, Privilege> lstPrivileges = new Dictionary<string, Privilege>();

            foreach (var feature in CelloConfigurator.ModuleConfiguration.Features)
            {
                // Matches value as a case-sensitive substring of the privilege key, and a null or
                // empty value matches all privileges. For example, "User" matches "ViewUser" and
                // "UserEdit" but not "viewuser".
                IEnumerable<Privilege> privileges = feature.Value.Features.SelectMany(fp => fp.Value.Item1)
                    .Where(x => (String.IsNullOrEmpty(value) || x.Key.Contains(value)) &&
                        !lstPrivileges.ContainsKey(x.Key))
                    .Select(x => x.Value);

                if (privileges != null && privileges.Count() > 0)
                {
                    privileges.ToList().ForEach(delegate(Privilege p)
                    {
                        // Catches an id that occurs twice within one module, since the list was
                        // built before any add for that module.
                        if (!lstPrivileges.ContainsKey(p.Id))
                            lstPrivileges.Add(p.Id, p);
                    });
                }
            }

            return lstPrivileges;
        }

        /// <summary>
        /// Gets the privilege.
        /// </summary>
        /// <param name="privilegeIdentifier">The privilege identifier.</param>
        /// <returns></returns>
        public Privilege GetPrivilege(string privilegeIdentifier)
        {
            // Walks modules in enumeration order and returns the first Privilege whose key equals
            // privilegeIdentifier exactly. The same key in later modules is ignored, and null
            // means no feature grants it.
            foreach (var feature in CelloConfigurator.ModuleConfiguration.Features)
            {
                IEnumerable<KeyValuePair<string, Privilege>> privileges = feature.Value.Features.SelectMany(fp => fp.Value.Item1)
                    .Where(x => x.Key == privilegeIdentifier);

                if (privileges != null && privileges.Count() > 0)
                {
                    KeyValuePair<string, Privilege> privilege = privileges.FirstOrDefault();
                    return privilege.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the privileges.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Privilege> GetPrivileges(string[] privilegeIds)
        {
            Dictionary<string, Privilege> lstPrivileges = new Dictionary<string, Privilege>();

            foreach (var feature in CelloConfigurator.ModuleConfiguration.Features)
            {
                // Only privileges whose key is in privilegeIds are kept. Ids no feature grants are
                // simply absent, and the result is never null.
                IEnumerable<Privilege> privileges = feature.Value.Features.SelectMany(fp => fp.Value.Item1)
                    .Where(x => privilegeIds.Contains(x.Key) && !lstPrivileges.ContainsKey(x.Key))
                    .Select(x => x.Value);

                if (privileges != null && privileges.Count() > 0)
                {
                    privileges.ToList().ForEach(delegate(Privilege p)
                    {
                        if (!lstPrivileges.ContainsKey(p.Id))
                            lstPrivileges.Add(p.Id, p);
                    });
                }
            }

            return lstPrivileges;
        }

        /// <summary>
        /// Gets the privilege details by feature ids.
        /// </summary>
        /// <param name="featureIds">The feature ids.</param>
        /// <returns></returns>
        public Dictionary<string, Privilege> GetPrivilegeDetailsByFeatureIds(string[] featureIds)
        {
            Dictionary<string, Privilege> lstPrivileges = new Dictionary<string, Privilege>();

            foreach (var feature in CelloConfigurator.ModuleConfiguration.Features)
            {
                // Restricts to the requested features before flattening, so unlike
                // GetPrivilegesByFeatures, which returns only ids, this returns the Privilege
                // objects keyed by id, merged across modules.
                IEnumerable<Privilege> privileges = feature.Value.Features.Where(f => featureIds.Contains(f.Key))
                    .SelectMany(fp => fp.Value.Item1)
                    .Where(x => !lstPrivileges.ContainsKey(x.Key))
                    .Select(x => x.Value);
                if (privileges != null && privileges.Count() > 0)
                {
                    privileges.ToList().ForEach(delegate(Privilege p)
                    {
                        if (!lstPrivileges.ContainsKey(p.Id))
                            lstPrivileges.Add(p.Id, p);
                    });
                }
            }

            return lstPrivileges;
        }

        /// <summary>
        /// Gets the app by service id.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, Module>> GetModuleByServiceIds(string[] serviceIds)
        {
            // ModuleService is keyed by module id, and its value's ServiceCode names the service,
            // so a service maps to every module whose entry carries that code. A service with no
            // modules gets an empty inner dictionary, and a service id listed twice makes the
            // outer Add throw ArgumentException.
            Dictionary<string, Dictionary<string, Module>> moduleData = new Dictionary<string, Dictionary<string, Model.LicenseManagement.Module>>();
            foreach (var serviceId in serviceIds)
            {
                // moduleIds is a deferred query, evaluated again against ModuleService for each
                // module tested in the next statement.
                var moduleIds = CelloConfigurator.ModuleConfiguration.ModuleService
                    .Where(s => s.Value.ServiceCode == serviceId).Select(x => x.Key).Distinct();

                // Module objects are stored as configured, without BinaryCloneUtility.Clone.
                Dictionary<string, Model.LicenseManagement.Module> moduledata = CelloConfigurator.ModuleConfiguration.Modules
                    .Where(x => moduleIds.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);
                moduleData.Add(serviceId, moduledata);
            }
            return moduleData;
        }

        /// <summary>
        /// Gets the feature by service ids.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, Feature>> GetFeatureByServiceIds(string[] serviceIds)
        {
            Dictionary<string, Dictionary<string, Model.LicenseManagement.Feature>> featureData = new Dictionary<string, Dictionary<string, Model.LicenseManagement.Feature>>();
            foreach (var serviceId in serviceIds)
            {
                var moduleIds = CelloConfigurator.ModuleConfiguration.ModuleService
                    .Where(s => s.Value.ServiceCode == serviceId).Select(x => x.Key).Distinct();

                // Merges the DictFeatures maps of all the service's modules. When two modules
                // define the same feature key, GroupBy keeps the first in enumeration order. For
                // example, M1 with {F1,F2} and M2 with {F2,F3} under service S give S mapped to
                // F1, F2 taken from M1, and F3.
                Dictionary<string, Model.LicenseManagement.Feature> featureInfo = CelloConfigurator.ModuleConfiguration.Features
                    .Where(x => moduleIds.Contains(x.Key)).SelectMany(x => x.Value.DictFeatures)
                    .GroupBy(x => x.Key).ToDictionary(g => g.Key, g => g.First().Value);
                
                featureData.Add(serviceId, featureInfo);
            }
            return featureData;
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <returns></returns>
        public Service GetService(string serviceId)
        {
            // Delegates to GetServices with a one-element array, so the same filling of
            // ModuleDetails and FeatureDetails happens here. A null or empty id and an unknown id
            // both give null.
            if (!string.IsNullOrEmpty(serviceId))
            {
                Dictionary<string, Service> tempServiceDic = GetServices(new string[] { serviceId });
                if (tempServiceDic != null && tempServiceDic.ContainsKey(serviceId))
                    return tempServiceDic[serviceId];
            }

            return null;
        }

        /// <summary>
        /// Gets all services available.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Service> GetAllServices()
        {
            // ModuleService holds one entry per module, so several entries can share a
            // ServiceCode. A null or empty map yields a new empty dictionary.
            Dictionary<string, Model.LicenseManagement.Service> tempServiceData = CelloConfigurator.ModuleConfiguration.ModuleService;
            if (tempServiceData != null && tempServiceData.Count() > 0)
            {
                Dictionary<string, Model.LicenseManagement.Service> retunServiceData = new Dictionary<string, Model.LicenseManagement.Service>();
                foreach (var serviceData in tempServiceData)
                {
                    // Only the first entry for each ServiceCode is used, and later entries with
                    // the same code are skipped.
                    if (!retunServiceData.ContainsKey(serviceData.Value.ServiceCode))
                    {
                        // Missing details are computed through GetModuleByServiceIds and written
                        // onto the configured Service object. Because Service is a class here, the
                        // value persists, and later calls skip this step.
                        if (serviceData.Value.ModuleDetails == null)
                        {
                            Dictionary<string, Dictionary<string, Module>> tempModuledata = GetModuleByServiceIds(new string[] { serviceData.Value.ServiceCode });
                            if (tempModuledata != null && tempModuledata.ContainsKey(serviceData.Value.ServiceCode))
                            {
                                serviceData.Value.ModuleDetails = tempModuledata[serviceData.Value.ServiceCode];
                            }
                        }
                        // Same lazy fill for features. A Service whose FeatureDetails was set
                        // earlier is returned as is, even if the feature configuration has changed
                        // since.
                        if (serviceData.Value.FeatureDetails == null)
                        {
                            Dictionary<string, Dictionary<string, Feature>> tempModuledata = GetFeatureByServiceIds(new string[] { serviceData.Value.ServiceCode });
                            if (tempModuledata != null && tempModuledata.ContainsKey(serviceData.Value.ServiceCode))
                            {
                                serviceData.Value.FeatureDetails = tempModuledata[serviceData.Value.ServiceCode];
                            }
                        }
                        retunServiceData.Add(serviceData.Value.ServiceCode, serviceData.Value);
                    }
                }
                return retunServiceData;
            }
            return new Dictionary<string, Service>();
        }

        /// <summary>
        /// Gets the services.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        public Dictionary<string, Service> GetServices(string[] serviceIds)
        {
            Dictionary<string, Model.LicenseManagement.Service> returnService = new Dictionary<string, Model.LicenseManagement.Service>();
            // A null or empty serviceIds array, or no match, gives an empty dictionary rather than
            // null.
            if (serviceIds != null && serviceIds.Length > 0)
            {
                // Filters on the value's ServiceCode, because ModuleService keys are module ids,
                // not service ids.
                var tempServiceData = CelloConfigurator.ModuleConfiguration.ModuleService.Where(x => serviceIds.Contains(x.Value.ServiceCode));
                if (tempServiceData != null && tempServiceData.Count() > 0)
                {
                    foreach (var serviceData in tempServiceData)
                    {
                        // Several module entries can carry the same ServiceCode, so only the first
                        // for each code is filled and added.
                        if (!returnService.ContainsKey(serviceData.Value.ServiceCode))
                        {
                            // Writes the computed modules onto the shared Service object, as
                            // GetAllServices does, so the two methods share the cached details.
                            if (serviceData.Value.ModuleDetails == null)
                            {
                                Dictionary<string, Dictionary<string, Module>> tempModuledata = GetModuleByServiceIds(new string[] { serviceData.Value.ServiceCode });
                                if (tempModuledata != null && tempModuledata.ContainsKey(serviceData.Value.ServiceCode))
                                {
                                    serviceData.Value.ModuleDetails = tempModuledata[serviceData.Value.ServiceCode];
                                }
                            }
                            if (serviceData.Value.FeatureDetails == null)
                            {
                                Dictionary<string, Dictionary<string, Feature>> tempModuledata = GetFeatureByServiceIds(new string[] { serviceData.Value.ServiceCode });
                                if (tempModuledata != null && tempModuledata.ContainsKey(serviceData.Value.ServiceCode))
                                {
                                    serviceData.Value.FeatureDetails = tempModuledata[serviceData.Value.ServiceCode];
                                }
                            }
                            returnService.Add(serviceData.Value.ServiceCode, serviceData.Value);
                        }
                    }
                }
            }
            return returnService;
        }

        /// <summary>
        /// Gets the metadata of the fields
        /// </summary>
        /// <param name="fieldIds">source fields</param>
        /// <returns>metadata</returns>
        public Dictionary<string, EntityFieldMetaData> GetEntityFieldMetaDataDetails(List<string> fieldIds, string entityId)
        {
            // An unknown entity, null field metadata or zero fields all return null before
            // fieldIds is examined.
            EntityMetaData meta = CelloConfigurator.EntityConfiguration.Entities.ContainsKey(entityId) ? CelloConfigurator.EntityConfiguration.Entities[entityId] : null;
            if (meta == null || meta.FieldsMetaData == null || meta.FieldsMetaData.Count < 1)
                return null;

            // Matching uses each field's EntityFieldIdentifier rather than its key in
            // FieldsMetaData, and fieldIds entries with no field are ignored. The field objects
            // are the configured ones, not clones.
            List<EntityFieldMetaData> efmd = meta.FieldsMetaData.Values.ToList().Where(x => fieldIds.Contains(x.EntityFieldIdentifier)).ToList();

            // Null also signals that none of fieldIds matched, so callers cannot tell this case
            // from an unknown entity.
            if (efmd == null || efmd.Count <= 0)
                return null;
            else
                return efmd.ToDictionary(x => x.EntityFieldIdentifier, y => y);
        }

       
    }
}
