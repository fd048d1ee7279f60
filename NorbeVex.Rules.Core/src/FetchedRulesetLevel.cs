namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the fetched ruleset level
	/// </summary>
	public enum FetchedRulesetLevel
	{
		/// <summary> /// Represents whether this is client level ruleset /// </summary>
		ClientLevel,

		/// <summary> /// Represents whether this is plan level ruleset /// </summary>
		PlanLevel,

		/// <summary> /// Represents whether this is plan type level ruleset /// </summary>
		PlanTypeLevel,

		/// <summary> /// Represents whether this is default level ruleset /// </summary>
		DefaultRuleset
	}
}
