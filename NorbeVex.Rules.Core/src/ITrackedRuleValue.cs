namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents a rule value whose changes are tracked by a checksum
	/// </summary>
	public interface ITrackedRuleValue : IRuleValue
	{
		/// <summary>
		/// Regenerates the checksum.
		/// </summary>
		void RegenerateChecksum();
	}
}
