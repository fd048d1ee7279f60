using System;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the type of action of a rule
	/// </summary>
	public enum ActionMode
	{
		/// <summary>
		/// Action given is to be used. Ex: Display Diseases of Patients, Red Color
		/// </summary>
		UseActionGiven = 0,

		/// <summary>
		/// An item to be added to list. Ex: Symptoms of eye problem
		/// </summary>
		AddValueToStringList,

		/// <summary>
		/// A new row is to be added with a link between different sets of data. Ex: Analytics
		/// </summary>
		AddNewRowInDataList,

		/// <summary>
		/// Assign a single value to a dimension. Ex: Specialization of Doctor
		/// </summary>
		AssignValueToDataList,

		/// <summary>
		/// Assign a multiple value to a dimension. Ex: Diet to be consumed, Symptoms
		/// </summary>
		AssignMultiValueToDataList,

		/// <summary>
		/// Assign a parameter for service call
		/// </summary>
		AssignParameterToDataList,

		/// <summary>
		/// Assign a value with a reference code
		/// </summary>
		AssignValueAndRefCodeToDataList,

		/// <summary>
		/// Assign the object itself
		/// </summary>
		AssignObjectItselfToDataList,

		/// <summary>
		/// In this action mode, the right-hand side of the action is not a static value but a computed value
		/// </summary>
		LetRuleValueAssignActionString,

		/// <summary>
		/// In this action mode, the ruleset processing is halted and subsequent rules in the ruleset are not evaluated
		/// </summary>
		Halt,
	}
}
