using System.Collections.Generic;
using NorbeVex.Rules.Utils;
namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Represents the list of available activities
	/// </summary>
	public class ActivityList:List<IRuleActivity>
	{
	}
}
