using System.Collections.Generic;

namespace NorbeVex.Rules.Core.DAL
{
	/// <summary>
	/// Provides interface for the RuleActivityDAL.
	/// </summary>
	public interface IRuleActivityDAL
	{
		/// <summary>
		/// Gets the rule activities.
		/// </summary>
		/// <param name="rulesetCode">The ruleset code.</param>
		/// <param name="tenantId">The tenant id.</param>
		/// <returns></returns>
		Dictionary<string, RuleActivityDefinition> GetRuleActivities(string rulesetCode, string tenantId);

		/// <summary>
		/// Creates the specified activity definition.
		/// </summary>
		/// <param name="activityDefinition">The activity definition.</param>
		/// <returns></returns>
		string Create(RuleActivityDefinition activityDefinition);

		/// <summary>
		/// Deletes the specified RuleActivity by the given ID or rulesetCode.
		/// </summary>
		/// <param name="id">The Id.</param>
		/// <param name="rulesetCode">The ruleset code.</param>
		/// <param name="tenantId">The tenant id.</param>
		void Delete(string id, string rulesetCode, string tenantId);
	}
}
