using System;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the type of execution of the ruleset
	/// </summary>
	public enum ExecutionMode
	{
		/// <summary>
		/// Execute in Action mode. Actions defined in the matching rows are executed.
		/// Execution may abort on front or end actions
		/// </summary>
		ActionMode,
		/// <summary>
		/// Execute in ValueDump mode. In this mode, all matching actions are
		/// executed regardless of front or back actions. No action string is
		/// executed and no other variable is updated in the working memory
		/// except Lov Variables. The Values of the variables are appended to GivenActionString
		/// </summary>
		ValueDumpMode
	}
}
