using System.Collections.Generic;

namespace NorbeVex.Rules.Core.DAL
{
	/// <summary>
	/// Provides interface for the RuleSetMetadataDAL
	/// </summary>
	public interface IRuleSetMetadataDAL
	{
		/// <summary>
		/// Searches the Metadata with the specified condition.
		/// </summary>
		/// <param name="condition">Search condition.</param>
		/// <returns>RuleSetMetadata</returns>
		Dictionary<string, RuleSetMetadata> Search(RuleSearchCondition condition);

		/// <summary>
		/// Creates the specified RuleSetMetadata.
		/// </summary>
		/// <param name="ruleSetMetadata">The RuleSetMetadata.</param>
		/// <returns></returns>
		string Create(RuleSetMetadata ruleSetMetadata);

		/// <summary>
		/// Updates the specified RuleSetMetadata.
		/// </summary>
		/// <param name="ruleSetMetadata">The RuleSetMetadata.</param>
		void Update(RuleSetMetadata ruleSetMetadata);

		/// <summary>
		/// Deletes the specified RuleSetMetadata by the given ID.
		/// </summary>
		/// <param name="rulesetCode">The ruleset code.</param>
		/// <param name="tenantId">The tenant id.</param>
		void Delete(string rulesetCode, string tenantId);

		/// <summary>
		/// Checks the duplicate.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="ruleSetCode">The rule set code.</param>
		/// <param name="tenantId">The tenant identifier.</param>
		/// <returns></returns>
		bool CheckDuplicateRulesetCode(string id, string ruleSetCode, string tenantId);
	}
}
