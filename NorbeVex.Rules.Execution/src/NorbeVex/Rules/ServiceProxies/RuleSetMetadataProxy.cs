/*
 * Gives static access to ruleset metadata and rule activity definitions held by a metadata
 * service. Every method asks ServiceLocator.GetServiceImplementation for the
 * IRuleSetMetadataService type, casts the result and forwards the call with its arguments
 * unchanged. A registered object that does not implement the interface throws InvalidCastException
 * at the cast. No state is kept between calls, and most lookups are keyed by ruleset code and
 * tenant id.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.ServiceContracts;
using NorbeVex.Rules.Utils;
using NorbeVex.Library;

namespace NorbeVex.Rules.ServiceProxies
{
    /// <summary>
    /// RuleSetMetadata Service Proxy
    /// </summary>
    public static class RuleSetMetadataProxy
    {
        public static string AddRuleActivity(RuleActivityDefinition activityDefinition)
        {
            return ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).AddRuleActivity(activityDefinition);
        }

        public static string CreateRuleSetMetadata(RuleSetMetadata ruleSetMetadata)
        {
            return ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).CreateRuleSetMetadata(ruleSetMetadata);
        }

        public static void DeleteRuleActivity(string activityId, string rulesetCode, string tenantId)
        {
            ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).DeleteRuleActivity(activityId, rulesetCode, tenantId);
        }

        public static void DeleteRuleSetMetadata(string rulesetCode, string tenantId)
        {
            ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).DeleteRuleSetMetadata(rulesetCode, tenantId);
        }

        /// <summary>
        /// RuleService.CopyAllRulesFromParent walks this same per-tenant dictionary and reads each
        /// value's Code to decide which rulesets to copy from the parent tenant.
        /// </summary>
        public static Dictionary<string, RuleSetMetadata> GetAllRuleSetMetadata(string tenantId)
        {
            return ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).GetAllRuleSetMetadata(tenantId);
        }

        /// <summary>
        /// Activity definitions are looked up per ruleset and tenant, and the dictionary is
        /// returned exactly as the service built it.
        /// </summary>
        public static Dictionary<string, RuleActivityDefinition> GetRuleActivityDefinitions(string rulesetCode, string tenantId)
        {
            return ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).GetRuleActivityDefinitions(rulesetCode, tenantId);
        }

        public static RuleSetMetadata GetRuleSetMetadata(string rulesetCode, string tenantId)
        {
            return ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).GetRuleSetMetadata(rulesetCode, tenantId);
        }

        public static void UpdateRuleSetMetadata(RuleSetMetadata ruleSetMetadata)
        {
            ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).UpdateRuleSetMetadata(ruleSetMetadata);
        }

        /// <summary>
        /// Check the entities has rule definition
        /// </summary>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="ruleType">Type of the rule.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> CheckEntityHasRule(string[] entityIds, EntityRuleType ruleType)
        {
            // Returns one flag per entry, as the service reports it for the given rule type; the
            // service decides how entity ids map to keys.
            return ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).CheckEntityHasRule(entityIds, ruleType);
        }
    }
}
