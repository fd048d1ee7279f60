using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the rule activity type
	/// </summary>
	[DataContract]
	public enum ActivityType
	{
		/// <summary>
		/// Represents a open rule activity
		/// </summary>
		[EnumMember]
		OpenRuleActivity,

		/// <summary>
		/// Represents a entity rule activity
		/// </summary>
		[EnumMember]
		EntityRuleActivity,

		/// <summary>
		/// Represents a ServInocall rule activity
		/// </summary>
		[EnumMember]
		ServiceCallRuleActivity,

		/// <summary>
		/// Represents a xml rule activity
		/// </summary>
		[EnumMember]
		XMLRuleActivity
	}
}
