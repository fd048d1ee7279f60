using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the task type of the entity rule
	/// </summary>
	[DataContract]
	public enum EntityRuleType
	{
		/// <summary>
		/// Represents the rule type Validation
		/// </summary>
		[EnumMember]
		Validation,

		/// <summary>
		/// Represents the rule type preprocessor
		/// </summary>
		[EnumMember]
		Preprocessor,
	}
}
