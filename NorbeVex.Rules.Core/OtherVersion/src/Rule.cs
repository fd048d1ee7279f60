/*
 * Defines the action side of a rule model and the wrappers that stand in for another rule.
 * HasEmbeddedRuleBase forwards every IRule and ILoggable member it declares to ParentRule, so
 * LinkedRule and NamedRule behave as the rule they hold. Only UpdateReferredRule can swap that
 * target. Actions derive from RuleActionBase, which renders through an IStorageModel.
 * RuleActionList gathers actions and builds its text, log and variable output by visiting its
 * members in list order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	public abstract class HasEmbeddedRuleBase : IRule, ILoggable
	{
		/// <summary>
		/// Every member of this class dereferences this field, so it must be set, by constructor or
		/// directly, before any other member is used.
		/// </summary>
		public IRule ParentRule;

		public void UpdateMetaDataFromContents()
		{
			ParentRule.UpdateMetaDataFromContents();
		}

		public RuleVariableList getVariablesUsed()
		{
			return ParentRule.getVariablesUsed();
		}

		public bool HasVariablesFrom(string source)
		{
			return ParentRule.HasVariablesFrom(source);
		}

		public bool HasReferredRule(string referenceCode)
		{
			return ParentRule.HasReferredRule(referenceCode);
		}

		/// <summary>
		/// Retargets the wrapper only when the incoming rule has the same ReferenceCode as the
		/// current target. For example, a NamedRule holding R1 with code "X", given another
		/// NamedRule M that holds R2 with code "X", ends up holding R2.
		/// </summary>
		public void UpdateReferredRule(INamedRule rule)
		{
			if (rule.ReferenceCode.IsEqualTo(ParentRule.ReferenceCode))
			{
				// An incoming wrapper is unwrapped one level, so the new target is M's own
				// ParentRule and not M itself. This keeps wrappers from stacking on each other.
				if (rule is HasEmbeddedRuleBase)
					ParentRule = ((HasEmbeddedRuleBase)rule).ParentRule;
				else
					ParentRule = rule;
			}
		}

		public string ReferenceCode
		{
			get { return ParentRule.ReferenceCode; }
		}

		public string ToHtmlLogString()
		{
			return ParentRule.ToHtmlLogString();
		}

		public string ToLogString()
		{
			return ParentRule.ToLogString();
		}
	}

	public class LinkedRule : HasEmbeddedRuleBase
	{
		public LinkedRule() { }

		public LinkedRule(IRule r)
		{
			ParentRule = r;
		}
	}

	public class NamedRule : HasEmbeddedRuleBase, INamedRule
	{
		public NamedRule() { }

		public NamedRule(IRule r)
		{
			ParentRule = r;
		}

		public string Name;
		string INamedRule.Name { get { return Name; } }

		public string OutputField;

		public IRuleVariable OutputFieldVariable;
	}

	public abstract class RuleActionBase : IRuleAction
	{
		public IStorageModel Representation;

		public RuleActionBase() { }

		public RuleActionBase(IStorageModel Representation)
		{
			this.Representation = Representation;
		}

		#region IRuleAction Members

		/// <summary>
		/// The explicit interface property reads and writes the same public field, so the
		/// IRuleAction view and the class view always agree.
		/// </summary>
		IStorageModel IRuleAction.Representation
		{
			get { return Representation; }
			set { Representation = value; }
		}

		#endregion

		/// <summary>
		/// Returns "" when no Representation is set. Subclasses whose log strings call ToString
		/// then log an empty string instead of throwing.
		/// </summary>
		public override string ToString()
		{
			if (Representation != null)
				return Representation.ToString();
			else
				return "";
		}

		public virtual string ToRuleString()
		{
			return this.ToString();
		}

		#region ILoggable Members

		public abstract string ToHtmlLogString();

		public abstract string ToLogString();

		#endregion

		public abstract RuleVariableList getVariablesUsed();
	}

	public class ExecuteNamedRuleAction : RuleActionBase
	{
		public ExecuteNamedRuleAction() { }

		public ExecuteNamedRuleAction(IStorageModel representation)
			: base(representation)
		{
		}

		public override string ToHtmlLogString()
		{
			return ToString();
		}

		public override string ToLogString()
		{
			return ToString();
		}
		public override RuleVariableList getVariablesUsed()
		{
			return null;
		}
	}

	public class ExecuteRulesetAction : RuleActionBase
	{
		public ExecuteRulesetAction() { }

		public ExecuteRulesetAction(IStorageModel representation)
			: base(representation)
		{
		}

		public override string ToHtmlLogString()
		{
			return ToString();
		}

		public override string ToLogString()
		{
			return ToString();
		}
		public override RuleVariableList getVariablesUsed()
		{
			return null;
		}
	}

	#region Generic Action

	public class GenericAction : RuleActionBase
	{
		public string RuleText;
		/// <summary>
		/// Initialised here so getVariablesUsed hands back a list, possibly empty, unless the field
		/// is reassigned.
		/// </summary>
		public RuleVariableList VariablesUsed = new RuleVariableList();

		public GenericAction()
		{
		}

		/// <summary>
		/// Keeps the text twice: RuleText feeds ToString and the log strings, while the
		/// TextRepresentation becomes the base Representation.
		/// </summary>
		public GenericAction(string text)
			: base(new TextRepresentation(text))
		{
			RuleText = text;
		}

		public override string ToString()
		{
			// A null RuleText, as left by the parameterless constructor, formats to "".
			return string.Format("{0}", RuleText);
		}

		public override string ToHtmlLogString()
		{
			return ToString();
		}

		public override string ToLogString()
		{
			return ToString();
		}

		public override RuleVariableList getVariablesUsed()
		{
			return VariablesUsed;
		}

	}

	/// <summary>
	/// Both constructors set RuleText after any base constructor has run, so RuleText is always
	/// "Result = true". Text passed in only reaches Representation.
	/// </summary>
	public class IsSatisfiedAction : GenericAction
	{
		public IsSatisfiedAction()
		{
			setRuleCondition();
		}

		public IsSatisfiedAction(string text)
			: base(text)
		{
			setRuleCondition();
		}

		private void setRuleCondition()
		{
			RuleText = "Result = true";
		}
	}
	#endregion
	[CollectionDataContract]
	public class RuleActionList : List<IRuleAction>, IRuleAction
	{
		/// <summary>
		/// Drops null items. Because this hides List.Add instead of overriding it, the check
		/// applies only when the call is made through a RuleActionList reference.
		/// </summary>
		public new void Add(IRuleAction item)
		{
			if (item != null)
				base.Add(item);
		}

		/// <summary>
		/// Wraps text into a GenericAction, but only when the string passes IsValid.
		/// </summary>
		public void Add(string action)
		{
			if (action.IsValid())
				Add(new GenericAction(action));
		}

		/// <summary>
		/// Collects each action's ToString into a StringSet whose separator is " ; ". ToRuleString
		/// does the same with each action's ToRuleString.
		/// </summary>
		public override string ToString()
		{
			StringSet ss = new StringSet();
			ss.Separator = " ; ";
			foreach (IRuleAction ra in this)
				ss.Add(ra.ToString());
			return ss.ToString();
		}

		public string ToRuleString()
		{
			StringSet ss = new StringSet();
			ss.Separator = " ; ";
			foreach (IRuleAction ra in this)
				ss.Add(ra.ToRuleString());
			return ss.ToString();
		}

		#region ILoggable Members

		/// <summary>
		/// Emits the "Actions :" header and a line break, then appends each action's log text with
		/// no separator between entries.
		/// </summary>
		public string ToHtmlLogString()
		{
			StringBuilder log = new StringBuilder();
			log.Append("Actions :").AppendLine();

			foreach (IRuleAction action in this)
			{
				log.Append(action.ToHtmlLogString());
			}
			return log.ToString();
		}

		public string ToLogString()
		{
			StringBuilder log = new StringBuilder();
			log.Append("Actions :").AppendLine();

			foreach (IRuleAction action in this)
			{
				log.Append(action.ToLogString());
			}
			return log.ToString();
		}

		#endregion

		/// <summary>
		/// Merges each action's variables, in list order, into one new list. Duplicates are kept.
		/// </summary>
		public RuleVariableList getVariablesUsed()
		{
			RuleVariableList list = new RuleVariableList();
			foreach (IRuleAction a in this)
				list.AddRange(a.getVariablesUsed());
			return list;
		}

		/// <summary>
		/// A list has no storage model of its own: the getter always returns null and the setter
		/// discards the value.
		/// </summary>
		public IStorageModel Representation
		{
			get { return null; }
			set { }
		}
	}

	public class VariableAssignmentAction : RuleActionBase
	{
		public Variable Variable;

		public IRuleValue Value;

		public RelationalOperator Operator;
		/// <summary>
		/// Both constructors default Operator to EqualTo, so an assignment renders with "=" unless
		/// it is changed.
		/// </summary>
		public VariableAssignmentAction()
		{
			this.Operator = RelationalOperator.EqualTo;
		}
		public VariableAssignmentAction(IStorageModel representation)
			: base(representation)
		{
			this.Operator = RelationalOperator.EqualTo;
		}

		public override string ToString()
		{
			if (this.Variable == null || this.Value == null)
				return string.Empty;
			// Returns "" until both Variable and Value are set. Otherwise, for a variable named
			// Total with a value rendering as 5, the result is "Total = 5". ToRuleString differs
			// only in using Value.ToRuleString.
			return string.Format("{0} {1} {2}", this.Variable.Name, UIUtil.GetRuleOperatorForRelationalOperator(this.Operator), this.Value.ToString());
		}

		public override string ToRuleString()
		{
			if (this.Variable == null || this.Value == null)
				return string.Empty;
			return string.Format("{0} {1} {2}", this.Variable.Name, UIUtil.GetRuleOperatorForRelationalOperator(this.Operator), this.Value.ToRuleString());
		}

		public override string ToHtmlLogString()
		{
			if (this.Variable == null || this.Value == null)
				return string.Empty;
			// Uses the HTML entity form of the operator with the rule-script form of the value.
			return string.Format("{0} {1} {2}", this.Variable.Name, UIUtil.GetHtmlDisplayString(this.Operator), this.Value.ToRuleString());
		}

		public override string ToLogString()
		{
			return ToString();
		}
		public override RuleVariableList getVariablesUsed()
		{
			RuleVariableList list = new RuleVariableList();
			list.Add(Variable);
			return list;
		}
	}
}
