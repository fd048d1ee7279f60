/*
 * Keeps workflow definitions, their serialized XML, per-definition UI models and a record of
 * loaded workflow/tenant/filter combinations in the shared cache under fixed keys. Definitions sit
 * in one dictionary keyed by the DefinitionId string, while each definition's XML is stored on its
 * own under a prefixed key. Readers get a clone of a definition, refilled from that XML when
 * needed. UI models are stored under upper-cased per-definition keys, and a list of those keys
 * lets ClearUIModelCache find and remove them all. The three-argument GetFromCache picks the
 * newest published definition, falling back from tenant and filter, to tenant only, to generic.
 */
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.WorkFlow.Service
{
    internal static class WorkflowDefinitionCacheService
    {
        /// <summary>
        /// Key of the dictionary holding every cached definition, keyed by DefinitionId as a
        /// string.
        /// </summary>
        const string CacheKey = "WFDesignerCache";
        /// <summary>
        /// Prefix; appending a definition id gives the key of that definition's serialized XML.
        /// </summary>
        const string WFXmlCacheKey = "WFXmlCacheKey_";
        /// <summary>
        /// Serves both as the prefix of each per-definition UI model key and as the key of the list
        /// of those keys.
        /// </summary>
        const string UICacheKey = "WFDesignerUICache";

        public static void ClearCache()
        {
            CelloCacheManager.RemoveFromCache(CacheKey);

            ClearUIModelCache();
        }

        public static void ClearUIModelCache()
        {

            // UI models are stored under separate keys, so this index list written by
            // AddUIModelToCache is the only way to find them all.
            List<string> cachedUis = CelloCacheManager.GetData(UICacheKey) as List<string>;

            if (cachedUis != null && cachedUis.Count > 0)
            {
                foreach (var item in cachedUis)
                {
                    CelloCacheManager.RemoveFromCache(item);
                }

                // The index itself is removed only when it held entries; a missing or empty list
                // is left as is.
                CelloCacheManager.RemoveFromCache(UICacheKey);
            }
        }

        /// <summary>
        /// Check whether workflow id, tenant id and filter id is already loaded in cache.
        /// </summary>
        public static bool IsLoadedInCache(string wfId, string tenantId, string filterId)
        {
            // Any empty part counts as not loaded, so callers treat it as still needing a load.
            if (string.IsNullOrEmpty(wfId) || string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(filterId))
            {
                return false;
            }
            Dictionary<string, List<string>> objParamDictionary = CelloCacheManager.GetData("WFTenantCheckCache") as Dictionary<string, List<string>>;

            // The two ids are joined with no separator, so wfId "12" and tenantId "3" give "123";
            // AddParamToCache builds the same key.
            string key = wfId + tenantId;
            return (objParamDictionary != null) && (objParamDictionary.ContainsKey(key) && objParamDictionary[key].Contains(filterId));
        }

        /// <summary>
        /// Add wf id, tenant id and filter id to cache.
        /// </summary>
        public static void AddParamToCache(string wfId, string tenantId, string filterId)
        {
            // Empty parts are ignored without error, so IsLoadedInCache keeps returning false for
            // them.
            if (string.IsNullOrEmpty(wfId) || string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(filterId))
            {
                return;
            }
            var objParamDictionary = CelloCacheManager.GetData("WFTenantCheckCache") as Dictionary<string, List<string>>;

            if (objParamDictionary == null)
            {
                objParamDictionary = new Dictionary<string, List<string>>();
            }

            string key = wfId + tenantId;
            if (!objParamDictionary.ContainsKey(key))
            {
                objParamDictionary.Add(key, new List<string>());
            }
            if (!objParamDictionary[key].Contains(filterId))
            {
                objParamDictionary[key].Add(filterId);
            }

            // The dictionary is written back after the change, which also stores it the first time
            // it is created.
            CelloCacheManager.AddToCache("WFTenantCheckCache", objParamDictionary);
        }

        #region Workflow Definition Caching
        /// <summary>
        /// Null definitions are ignored; otherwise the definition is added or replaces the entry
        /// with the same DefinitionId.
        /// </summary>
        internal static void AddToCache(WorkflowDefinition wfDef)
        {
            if (wfDef != null)
            {
                Dictionary<string, WorkflowDefinition> cachedDefs = CelloCacheManager.GetData(CacheKey) as Dictionary<string, WorkflowDefinition>;


                if (cachedDefs == null)
                {
                    cachedDefs = new Dictionary<string, WorkflowDefinition>();
                }

                // An entry with the same id is overwritten, so the last definition added for an id
                // wins.
                if (!cachedDefs.ContainsKey(wfDef.DefinitionId.ToString()))
                {
                    cachedDefs.Add(wfDef.DefinitionId.ToString(), wfDef);
                }
                else
                {
                    cachedDefs[wfDef.DefinitionId.ToString()] = wfDef;
                }

                CelloCacheManager.AddToCache(CacheKey, cachedDefs);
                // The XML is kept apart from the dictionary so both GetFromCache overloads can
                // refill their clones from it.
                CelloCacheManager.AddToCache(WFXmlCacheKey + wfDef.DefinitionId.ToString(), wfDef.SerailizeToXML());
            }
        }

        /// <summary>
        /// Returns null when the id is empty or not cached; on first use it also puts an empty
        /// dictionary into the cache.
        /// </summary>
        internal static WorkflowDefinition GetFromCache(string workflowDefinitionId)
        {
            Dictionary<string, WorkflowDefinition> cachedDefs = CelloCacheManager.GetData(CacheKey) as Dictionary<string, WorkflowDefinition>;

            if (cachedDefs == null)
            {
                cachedDefs = new Dictionary<string, WorkflowDefinition>();
                CelloCacheManager.AddToCache(CacheKey, cachedDefs);
            }

            // A clone of the cached instance is refilled from its stored XML and returned, so changes
            // made by the caller do not reach the cached copy.
            if (!string.IsNullOrEmpty(workflowDefinitionId) && cachedDefs.ContainsKey(workflowDefinitionId))
            {
                var def = CelloXmlSerializer.Clone<WorkflowDefinition>(cachedDefs[workflowDefinitionId]);
                // xmlData is null when no entry exists under the prefixed XML key.
                string xmlData = CelloCacheManager.GetData(WFXmlCacheKey + workflowDefinitionId) as string;
                def.DeSerailizeFromXML(xmlData);
                return def;
            }

            return null;
        }

        internal static void RemoveFromCache(string workflowDefinitionId)
        {
            Dictionary<string, WorkflowDefinition> cachedDefs = CelloCacheManager.GetData(CacheKey) as Dictionary<string, WorkflowDefinition>;

            if (cachedDefs != null && !string.IsNullOrEmpty(workflowDefinitionId) && cachedDefs.ContainsKey(workflowDefinitionId))
            {
                cachedDefs.Remove(workflowDefinitionId);
            }

            // The dictionary is written back and the XML entry removed even when the id was not
            // found in the dictionary.
            CelloCacheManager.AddToCache(CacheKey, cachedDefs);
            CelloCacheManager.RemoveFromCache(WFXmlCacheKey + workflowDefinitionId);
        }

        public static void AddUIModelToCache(string workflowDefinitionId, WFUIModelDictionary model)
        {
            if (model != null)
            {
                // Upper-casing with the invariant culture makes ids that differ only in case, such
                // as "abc" and "ABC", share one entry; the get and remove methods build the key
                // the same way.
                var key = (UICacheKey + workflowDefinitionId).ToUpperInvariant();
                CelloCacheManager.AddToCache(key, model);

                List<string> cachedUis = CelloCacheManager.GetData(UICacheKey) as List<string>;
                if (cachedUis == null)
                {
                    cachedUis = new List<string>();
                }

                // The index is rewritten only when a new key is added; replacing a model under an
                // existing key leaves it untouched.
                if (!cachedUis.Contains(key))
                {
                    cachedUis.Add(key);
                    CelloCacheManager.AddToCache(UICacheKey, cachedUis);
                }
            }
        }

        public static WFUIModelDictionary GetUIModelFromCache(string workflowDefinitionId)
        {
            var key = (UICacheKey + workflowDefinitionId).ToUpperInvariant();
            return CelloCacheManager.GetData(key) as WFUIModelDictionary;
        }

        public static void RemoveUIModelFromCache(string workflowDefinitionId)
        {
            var key = (UICacheKey + workflowDefinitionId).ToUpperInvariant();

            CelloCacheManager.RemoveFromCache(key);

            // Removing the key from the index keeps ClearUIModelCache from visiting entries
            // already gone.
            List<string> cachedUis = CelloCacheManager.GetData(UICacheKey) as List<string>;
            if (cachedUis != null && cachedUis.Contains(key))
            {
                cachedUis.Remove(key);
                CelloCacheManager.AddToCache(UICacheKey, cachedUis);
            }
        }

        /// <summary>
        /// Returns null when no definitions dictionary is cached or no published definition matches
        /// any of the three tiers.
        /// </summary>
        internal static WorkflowDefinition GetFromCache(string workflowId, string tenantId, string filterId)
        {
            var wfDefinitions = CelloCacheManager.GetData(CacheKey) as Dictionary<string, WorkflowDefinition>;

            if (wfDefinitions == null)
            {
                return null;
            }

            // First tier: WfId's string form equals workflowId, status is Published, and both
            // filter and tenant match exactly.
            var definitions = wfDefinitions.Where(x => x.Value.WfId.ToString() == workflowId
                                                                                && x.Value.Status == WorkflowDefinitionStatus.Published
                                                                                && x.Value.FilterId == filterId
                                                                                && x.Value.TenantId == tenantId);

            // The highest Version wins; with matches at versions 1, 3 and 2, version 3 is chosen.
            var def = (definitions.Count() > 0 ? definitions.OrderByDescending(x => x.Value.Version).FirstOrDefault().Value : null);

            //No definition for the specific tenant and filter, so fall back to the generic ones.
            if (def == null)
            {
                // Second tier: same workflow and tenant, but only definitions with no filter.
                definitions = wfDefinitions.Where(x => x.Value.WfId.ToString() == workflowId
                                                                                && x.Value.Status == WorkflowDefinitionStatus.Published
                                                                                && string.IsNullOrEmpty(x.Value.FilterId)
                                                                                && x.Value.TenantId == tenantId);

                def = (definitions.Count() > 0 ? definitions.OrderByDescending(x => x.Value.Version).FirstOrDefault().Value : null);
            }
            if (def == null)
            {
                // Last tier: generic definitions with neither tenant nor filter.
                definitions = wfDefinitions.Where(x => x.Value.WfId.ToString() == workflowId
                                                                && x.Value.Status == WorkflowDefinitionStatus.Published
                                                                && string.IsNullOrEmpty(x.Value.FilterId)
                                                                && string.IsNullOrEmpty(x.Value.TenantId));

                def = (definitions.Count() > 0 ? definitions.OrderByDescending(x => x.Value.Version).FirstOrDefault().Value : null);
            }
            // A definition that already has item definitions is returned as a plain clone;
            // otherwise the clone is refilled from its stored XML first.
            if (def != null && def.WorkflowItemDefinitions != null && def.WorkflowItemDefinitions.Count > 0)
            {
                return CelloXmlSerializer.Clone<WorkflowDefinition>(def);
            }
            else if (def != null)
            {
                def = CelloXmlSerializer.Clone<WorkflowDefinition>(def);
                string xmlData = CelloCacheManager.GetData(WFXmlCacheKey + def.DefinitionId.ToString()) as string;
                def.DeSerailizeFromXML(xmlData);
            }

            return def;
        }
        #endregion
    }
}
