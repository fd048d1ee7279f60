/*
 * Keeps the in-memory registry of rule set metadata and activity definitions, plus the
 * entity-to-rule-name maps that EntityRuleExecutionService reads. AddRuleSetMetadata and
 * AddRuleActivity write into the registry. LoadRulesAndActivityFromDb feeds both of them after
 * grouping the stored activities by rule set code. AddRuleActivity keeps a definition only when
 * GetActivityInstance can build an activity from it. GetActivityDefinitions, GetAllRulesetMetadata
 * and GetRuleSetMetadata return the results of Clone rather than the stored objects. GetActivities
 * builds a new ActivityBase for each stored definition.
 */
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.Model;
using NorbeVex.Rules.Core.SqlDAL;
using NorbeVex.ServiceContracts.TenantManagement;
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Execution
{
    public static class RuleConfiguration
    {
        /// <summary>
        /// Guards writes to RuleActivityMappings and the reads in GetActivityDefinitions and
        /// GetAllRulesetMetadata; the other read methods below take no lock.
        /// </summary>
        private static object lockObject = new object();
        /// <summary>
        /// Both registries are created once in the static constructor; their setters are private
        /// and nothing else in this class assigns them.
        /// </summary>
        public static RuleActivityMapper RuleActivityMappings { get; private set; }
        public static EntityRules EntityRules { get; private set; }

        static RuleConfiguration()
        {
            RuleActivityMappings = new RuleActivityMapper();
            EntityRules = new EntityRules();
        }

        /// <summary>
        /// Loads nothing into RuleActivityMappings or EntityRules; it only clears the engine caches
        /// through Rules.Initialise.
        /// </summary>
        public static void Configure()
        {
            Rules.Initialise();
        }

        /// <summary>
        /// Builds the registry from the database. Each activity definition is first bucketed by its
        /// RulesetCode, then every rule set's metadata is added and its bucket is replayed through
        /// AddRuleActivity. Activities whose RulesetCode matches no loaded rule set are never
        /// added, and nothing happens when the metadata search returns null.
        /// </summary>
        private static void LoadRulesAndActivityFromDb()
        {
            Dictionary<string, RuleSetMetadata> rulesetMetadatas = (new RuleSetMetadataDAL()).Search(new RuleSearchCondition());

            if (rulesetMetadatas != null)
            {
                Dictionary<string, RuleActivityDefinition> ruleActivityDefinitions = (new RuleActivityDAL()).GetRuleActivities(null, null);
                Dictionary<string, List<RuleActivityDefinition>> ruleSetActivityDetails = new Dictionary<string, List<RuleActivityDefinition>>();

                if (ruleActivityDefinitions != null)
                {
                    foreach (KeyValuePair<string, RuleActivityDefinition> vareActivityDefinitions in ruleActivityDefinitions)
                    {
                        // Example: activities A1 and A2 with code RS1 and A3 with code RS2 give
                        // {RS1: [A1, A2], RS2: [A3]}.
                        if (!ruleSetActivityDetails.ContainsKey(vareActivityDefinitions.Value.RulesetCode))
                            ruleSetActivityDetails.Add(vareActivityDefinitions.Value.RulesetCode, new List<RuleActivityDefinition>());

                        ruleSetActivityDetails[vareActivityDefinitions.Value.RulesetCode].Add(vareActivityDefinitions.Value);
                    }
                }


                foreach (KeyValuePair<string, RuleSetMetadata> ruleSetMetadata in rulesetMetadatas)
                {
                    // Metadata is added before its activities. Running the load again replaces the
                    // metadata entry but appends the activities once more, because AddRuleActivity
                    // appends to the existing list.
                    AddRuleSetMetadata(ruleSetMetadata.Value);
                    if (ruleSetActivityDetails.ContainsKey(ruleSetMetadata.Value.Code))
                    {
                        foreach (RuleActivityDefinition vareActivityDefinitions in ruleSetActivityDetails[ruleSetMetadata.Value.Code])
                        {
                            AddRuleActivity(ruleSetMetadata.Value.Code, vareActivityDefinitions);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Creates the configurator with its parameterless constructor and passes it a new
        /// RuleConfig; what gets registered depends on that configurator.
        /// </summary>
        public static void Register<T>() where T : IRuleConfigurator, new()
        {
            T rf = new T();
            rf.Configure(new RuleConfig());
        }

        /// <summary>
        /// Builds one activity per definition returned by GetActivityDefinitions; returns null
        /// rather than an empty array when the rule set has no definitions.
        /// </summary>
        public static ActivityBase[] GetActivities(string ruleSetCode)
        {
            Dictionary<string, RuleActivityDefinition> dictAD = GetActivityDefinitions(ruleSetCode);
            if (dictAD != null && dictAD.Count > 0)
            {
                List<ActivityBase> lstActivities = new List<ActivityBase>();
                foreach (RuleActivityDefinition ad in dictAD.Values)
                {
                    lstActivities.Add(GetActivityInstance(ruleSetCode, ad));
                }
                return lstActivities.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown code, and otherwise a new dictionary of clones keyed by
        /// definition Id; ToDictionary throws if two definitions in the list share an Id.
        /// </summary>
        public static Dictionary<string, RuleActivityDefinition> GetActivityDefinitions(string ruleSetCode)
        {
            List<RuleActivityDefinition> lstAD = null;
            lock (lockObject)
            {
                if (RuleConfiguration.RuleActivityMappings.RuleActivityDefinitions.TryGetValue(ruleSetCode, out lstAD))
                {
                    return lstAD.ToDictionary(x => x.Id, y =>
                         {
                             return y.Clone<RuleActivityDefinition>();
                         });
                }
            }

            return null;
        }

        /// <summary>
        /// The copy is made under the lock, so AddRuleSetMetadata cannot change RuleDetails while
        /// it is being enumerated.
        /// </summary>
        public static Dictionary<string, RuleSetMetadata> GetAllRulesetMetadata()
        {
            Dictionary<string, RuleSetMetadata> dictAD = new Dictionary<string, RuleSetMetadata>();
            lock (lockObject)
            {
                foreach (KeyValuePair<string, RuleSetMetadata> pair in RuleConfiguration.RuleActivityMappings.RuleDetails)
                {
                    dictAD.Add(pair.Key, pair.Value.Clone<RuleSetMetadata>());
                }
            }

            return dictAD;
        }

        /// <summary>
        /// Matches the code case-sensitively and considers only entries with an empty TenantId;
        /// when several match, the first in enumeration order is cloned, and null is returned when
        /// none match.
        /// </summary>
        public static RuleSetMetadata GetRuleSetMetadata(string rulesetCode)
        {
            var dictionaryResult = RuleConfiguration.RuleActivityMappings.RuleDetails.Where(
                    x =>
                    (x.Value.Code.Equals(rulesetCode) && String.IsNullOrEmpty(x.Value.TenantId)));

            if (dictionaryResult.Count() > 0)
            {
                var result = dictionaryResult.FirstOrDefault().Value;
                return result.Clone<RuleSetMetadata>();
            }

            return null;
        }
        /// <summary>
        /// Unlike GetRuleSetMetadata, this comparison ignores case and TenantId, so "rs1" counts as
        /// a duplicate of an existing "RS1" whatever its tenant.
        /// </summary>
        public static Boolean CheckDuplicateRulesetCode(string rulesetCode)
        {

            var dictionaryResult = RuleConfiguration.RuleActivityMappings.RuleDetails.Where(
                    x => x.Value.Code.Equals(rulesetCode, StringComparison.OrdinalIgnoreCase));

            return dictionaryResult.Count() > 0;
        }

        /// <summary>
        /// Returns a new dictionary, so adding to the result does not change EntityRules.
        /// </summary>
        public static Dictionary<string, string> GetAllValidationRules()
        {
            return EntityRules.ValidationRules.ToDictionary(x => x.Key, v => v.Value);

        }

        public static Dictionary<string, string> GetAllPreProcessRules()
        {
            return EntityRules.PreprocessorRules.ToDictionary(x => x.Key, v => v.Value);

        }

        public static bool HasEntityValidationRule(string entityIdentifier)
        {
            return EntityRules.ValidationRules.ContainsKey(entityIdentifier);
        }

        public static bool HasEntityPreProcessRule(string entityIdentifier)
        {
            return EntityRules.PreprocessorRules.ContainsKey(entityIdentifier);
        }

        /// <summary>
        /// Returns an empty string instead of throwing when the entity has no validation rule.
        /// </summary>
        public static string GetValidationRuleName(string entityIdentifier)
        {
            if (HasEntityValidationRule(entityIdentifier))
            {
                return EntityRules.ValidationRules[entityIdentifier];
            }

            return string.Empty;
        }

        public static string GetPreProcessorRuleName(string entityIdentifier)
        {
            if (HasEntityPreProcessRule(entityIdentifier))
            {
                return EntityRules.PreprocessorRules[entityIdentifier];
            }

            return string.Empty;
        }


        /// <summary>
        /// Inserts or overwrites by Code, so a later metadata object with the same code replaces
        /// the earlier one.
        /// </summary>
        public static void AddRuleSetMetadata(RuleSetMetadata ruleSetMetadata)
        {
            lock (lockObject)
            {
                if (!RuleActivityMappings.RuleDetails.ContainsKey(ruleSetMetadata.Code))
                    RuleActivityMappings.RuleDetails.Add(ruleSetMetadata.Code, ruleSetMetadata);
                else
                    RuleActivityMappings.RuleDetails[ruleSetMetadata.Code] = ruleSetMetadata;
            }
        }

        /// <summary>
        /// The activity built for the check is discarded; GetActivities builds activities again
        /// from the stored definitions. Definitions are appended, so adding the same one twice
        /// stores it twice.
        /// </summary>
        public static void AddRuleActivity(string rulesetCode, RuleActivityDefinition activityDefinition)
        {
            lock (lockObject)
            {
                if (GetActivityInstance(rulesetCode, activityDefinition) != null)
                {
                    if (!RuleActivityMappings.RuleActivityDefinitions.ContainsKey(rulesetCode))
                        RuleActivityMappings.RuleActivityDefinitions.Add(rulesetCode, new List<RuleActivityDefinition>());

                    RuleActivityMappings.RuleActivityDefinitions[rulesetCode].Add(activityDefinition);
                }
            }
        }

        /// <summary>
        /// Builds a runtime activity for the definition's ActivityType. Returns null for an empty
        /// AssemblyType, ServiceEndpointId or ServiceOutputXML, a type that fails to load, an
        /// entity type that is not a BaseEntity, or an ActivityType with no case here.
        /// </summary>
        internal static ActivityBase GetActivityInstance(string rulesetCode, RuleActivityDefinition activityDefinition)
        {
            switch (activityDefinition.ActivityType)
            {
                case ActivityType.EntityRuleActivity:
                    {
                        if (string.IsNullOrEmpty(activityDefinition.AssemblyType))
                        {
                            return null;
                        }

                        // AssemblyType is read as "TypeName,AssemblyName": for
                        // "Ns.Customer,Ns.Model" the type is Ns.Customer and the assembly is
                        // Ns.Model, and any text after a second comma is ignored.
                        string[] strSplit = activityDefinition.AssemblyType.Split(',');
                        string assemblytypeName = strSplit[0];
                        string assemblyName = strSplit[1];

                        object instance = null;
                        try
                        {
                            // Activator.CreateInstance with an assembly name and a type name
                            // returns an ObjectHandle, so Unwrap yields the object; a load failure
                            // is logged and leaves instance null.
                            instance = Activator.CreateInstance(assemblyName, assemblytypeName).Unwrap();
                        }
                        catch (Exception ex)
                        {
                            ExceptionService.HandleException(ex, "GlobalExceptionLogger");
                        }

                        if (instance != null && instance is BaseEntity)
                        {
                            // The created object is used only for its runtime type; the activity
                            // is built from that type and the rule set code.
                            EntityRuleActivity entityActivity = new EntityRuleActivity(instance.GetType(), rulesetCode);
                            entityActivity.RuleSetCode = rulesetCode;
                            return entityActivity;
                        }

                        break;

                    }

                case ActivityType.OpenRuleActivity:
                    {
                        if (string.IsNullOrEmpty(activityDefinition.AssemblyType))
                        {
                            return null;
                        }

                        string[] strSplit = activityDefinition.AssemblyType.Split(',');
                        string assemblytypeName = strSplit[0];
                        string assemblyName = strSplit[1];

                        object instance = null;
                        try
                        {
                            instance = Activator.CreateInstance(assemblyName, assemblytypeName).Unwrap();
                        }
                        catch (Exception ex)
                        {
                            ExceptionService.HandleException(ex, "GlobalExceptionLogger");
                        }

                        if (instance != null)
                        {
                            (instance as ActivityBase).RuleSetCode = rulesetCode;
                            return (instance as ActivityBase);
                        }

                        break;
                    }

                // Service-call and XML activities need no reflection; they are built from the
                // endpoint id or the XML text stored on the definition.
                case ActivityType.ServiceCallRuleActivity:
                    {
                        if (!string.IsNullOrEmpty(activityDefinition.ServiceEndpointId))
                        {
                            return new ServiceEndpointActivity(activityDefinition.ServiceEndpointId, rulesetCode) { RuleSetCode = rulesetCode };
                        }
                        break;
                    }

                case ActivityType.XMLRuleActivity:
                    {
                        if (!string.IsNullOrEmpty(activityDefinition.ServiceOutputXML))
                        {
                            return new XmlInputActivity(activityDefinition.ServiceOutputXML, rulesetCode) { RuleSetCode = rulesetCode };

                        }
                        break;
                    }

            }

            return null;
        }
    }
}
