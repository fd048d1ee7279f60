using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the type of UI screen.
	/// </summary>
	[DataContract]
    public enum ScreenType
    {
		/// <summary>
		/// Represents the Decision table screen
		/// </summary>
		[EnumMember]
		DecisionTable,

		/// <summary>
		/// Represents the Condition action screen.
		/// </summary>
		[EnumMember]
        ConditionAction,

		[EnumMember]
		Activity,

		[EnumMember]
		ResultOnly,

		[EnumMember]
		Validation,

		[EnumMember]
		PreProcessor
    }
}
