using System.Collections.Generic;
using System.ServiceModel;

using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.ServiceContracts
{
    /// <summary>
    /// Service Interface for managing Rule Set meta data
    /// </summary>
    [ServiceContract]
    public interface IRuleSetMetadataService
    {
        /// <summary>
        /// Adds the rule activity definition.
        /// </summary>
        /// <param name="activityDefinition">The activity definition.</param>
        /// <returns></returns>
        [OperationContract]
        string AddRuleActivity(RuleActivityDefinition activityDefinition);

        /// <summary>
        /// Creates the rule set metadata.
        /// </summary>
        /// <param name="ruleSetMetadata">The rule set metadata.</param>
        [OperationContract]
        string CreateRuleSetMetadata(RuleSetMetadata ruleSetMetadata);

        /// <summary>
        /// Deletes the rule activity.
        /// </summary>
        /// <param name="activityId">The activity id.</param>
        /// <param name="rulesetCode">The ruleset code.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void DeleteRuleActivity(string activityId, string rulesetCode, string tenantId);

        /// <summary>
        /// Deletes the rule set metadata.
        /// </summary>
        /// <param name="rulesetCode">The rulesetCode.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void DeleteRuleSetMetadata(string rulesetCode, string tenantId);

        /// <summary>
        /// Gets all rule set metadata.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Dictionary of rule set meta data</returns>
        [OperationContract]
        Dictionary<string, RuleSetMetadata> GetAllRuleSetMetadata(string tenantId);

        /// <summary>
        /// Gets the rule activity definitions.
        /// </summary>
        /// <param name="rulesetCode">The rulesetcode.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Dictionary of rule activity definitions</returns>
        [OperationContract]
        Dictionary<string, RuleActivityDefinition> GetRuleActivityDefinitions(string rulesetCode, string tenantId);

        /// <summary>
        /// Gets the rule set metadata.
        /// </summary>
        /// <param name="rulesetCode">The rule set code.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Rule set meta data</returns>
        [OperationContract]
        RuleSetMetadata GetRuleSetMetadata(string rulesetCode, string tenantId);

        /// <summary>
        /// Updates the rule set metadata.
        /// </summary>
        /// <param name="ruleSetMetadata">The rule set metadata.</param>
        [OperationContract]
        void UpdateRuleSetMetadata(RuleSetMetadata ruleSetMetadata);


        /// <summary>
        /// Check if the entityids are mapped to the respective rules
        /// </summary>
        /// <param name="entityIds"></param>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, bool> CheckEntityHasRule(string[] entityIds, EntityRuleType ruleType);
    }
}
