using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core.DAL
{
	/// <summary>
	/// Represents the IRulesetStore
	/// </summary>
	public interface IRulesetStore
	{
		/// <summary>
		/// Gets or sets the log.
		/// </summary>
		/// <value>The log.</value>
		LogSession Log
		{
			// Log session used by the store implementation.
			get;
			set;
		}

		/// <summary>
		/// Get the list of rulesets
		/// </summary>
		/// <returns></returns>
		RulesetList GetRulesets(string tenantId);

		/// <summary>
		/// Get the ruleset for the given ruleset id
		/// </summary>
		/// <param name="rsid"></param>
		/// <param name="tenantId">The tenant id.</param>
		/// <returns></returns>
		Ruleset GetRuleset(RulesetIdentifier rsid, string tenantId);

		/// <summary>
		/// Save the ruleset
		/// </summary>
		/// <param name="rs"></param>
		/// <param name="tenantId"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		void SaveRuleset(Ruleset rs, string tenantId, string user);
	}
}
