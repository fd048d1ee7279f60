namespace NorbeVex.Rules.Core.DAL
{
	/// <summary>
	/// Represents the IRulesetDAL
	/// </summary>
	public interface IRulesetDAL
	{
		/// <summary>
		/// Get the list of rulesets
		/// </summary>
		/// <returns></returns>
		RulesetList GetRulesets(string tenantId);

		/// <summary>
		/// Get the ruleset for the given ruleset id
		/// </summary>
		/// <param name="rsid">The rsid.</param>
		/// <param name="tenantId">The tenant id.</param>
		/// <returns></returns>
		Ruleset GetRuleset(RulesetIdentifier rsid, string tenantId);

		/// <summary>
		/// Update the ruleset
		/// </summary>
		/// <param name="rs">The rs.</param>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		void UpdateRuleset(Ruleset rs, string userId);

		/// <summary>
		/// Creates the ruleset
		/// </summary>
		/// <param name="rs">The rs.</param>
		/// <param name="userId">The user id.</param>
		/// <returns> </returns>
		void CreateRuleset(Ruleset rs, string userId); 

		/// <summary>
		/// Delete the ruleset for the given ruleset id
		/// </summary>
		/// <param name="rsid"></param>
		void DeleteRuleset(RulesetIdentifier rsid);
	}
}
