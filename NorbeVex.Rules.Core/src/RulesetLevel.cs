using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// ruleset level in the dependency Client level-> plans level-> plan type level
	/// </summary>
	[DataContract]
	public enum RulesetLevel
	{
		/// <summary>
		/// Order goes from client level to plan level to plan type level, as the summary describes.
		/// </summary>
		[EnumMember]
		ClientLevel,

		[EnumMember]
		PlanLevel,

		[EnumMember]
		PlanTypeLevel,

		[EnumMember]
		TenantLevel,

		[EnumMember]
		ParentLevel,

		[EnumMember]
		Internal
	}
}
