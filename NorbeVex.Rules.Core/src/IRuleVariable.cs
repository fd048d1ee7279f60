using System;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the IRuleVariable
	/// </summary>
	public interface IRuleVariable : IFact
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		String Name { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [requires dynamic updation].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [requires dynamic updation]; otherwise, <c>false</c>.
		/// </value>
		bool RequiresDynamicUpdation { get; set; }

		/// <summary>
		/// Gets or sets the source. (Entity rules, rulesets, services...)
		/// </summary>
		/// <value>The source.</value>
		string Source { get; set; }
	}
}
