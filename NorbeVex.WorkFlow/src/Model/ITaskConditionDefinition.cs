using System.Collections.Generic;
using System.ServiceModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
	/// <summary>
	/// Condition types
	/// </summary>
	public interface ITaskConditionDefinition : IWFXMLSerializable
	{
		/// <summary>
		/// Checks for conditions to be evaluated before
		/// starting the task
		/// </summary>
		List<ITaskCondition> StartConditions { get; set; }

		/// <summary>
		/// Checks for conditions to be evaluated before
		/// proceeding with the task
		/// </summary>
		List<ITaskCondition> SkipConditions { get; set; }

		/// <summary>
		/// Checks for conditions to be evaluated before
		/// proceeding with the task
		/// </summary>
		List<ITaskCondition> OverrideConditions { get; set; }

		/// <summary>
		/// Checks for conditions to be evaluated before
		/// stopping the task
		/// </summary>
		List<ITaskCondition> ExpireConditions { get; set; }

		/// <summary>
		/// Checks for conditions to be evaluated before
		/// completing the task
		/// </summary>
		List<ITaskCondition> CompleteConditions { get; set; }
    }
}
