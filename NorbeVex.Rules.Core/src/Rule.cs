/*
 * Defines three rule shapes that share a condition list. ConditionDefaultActionRule has one action
 * list plus display text, ConditionActionRule has separate then and else action lists, and
 * ConditionRule is given an IsSatisfiedAction when it is built. Each one exposes its conditions
 * through IConditionRule. Each writes logs as a conditions section followed by its action
 * sections, and gathers used variables from all of its lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Conditions paired with a single action list and a display text for those actions.
    /// </summary>
    public class ConditionDefaultActionRule : RuleBase, IConditionRule, IExecutionRule
    {
        #region IConditionRule Members

        public RuleConditionList Conditions = new RuleConditionList();
        public RuleActionList Actions = new RuleActionList();
        /// <summary>
        /// Text shown for the actions; it is not part of the log output or the used-variable list.
        /// </summary>
        public string ActionDisplayText;

        /// <summary>
        /// Explicit interface member returning the same Conditions instance, so changes through
        /// either path are shared.
        /// </summary>
        RuleConditionList IConditionRule.Conditions
        {
            get { return Conditions; }
        }

        #region ILoggable

        /// <summary>
        /// Each list also writes its own header lines inside the section.
        /// </summary>
        public override string ToHtmlLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Conditions :  <br/>");
            builder.Append(Conditions.ToHtmlLogString());
            builder.Append("Actions :  <br/>");
            builder.Append(Actions.ToHtmlLogString());
            return builder.ToString();
        }

        public override string ToLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Conditions :").AppendLine();
            builder.Append(Conditions.ToLogString());
            builder.Append("Actions :").AppendLine();
            builder.Append(Actions.ToLogString());
            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Variables from conditions come first, then those from actions; duplicates are not
        /// removed here.
        /// </summary>
        public override Core.RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            list.AddRange(Conditions.getVariablesUsed());
            list.AddRange(Actions.getVariablesUsed());

            return list;
        }

        #endregion
    }

    /// <summary>
    /// Conditions with Then actions and Else actions, kept in separate lists.
    /// </summary>
    public class ConditionActionRule : RuleBase, IConditionRule, IExecutionRule
    {
        public RuleConditionList Conditions = new RuleConditionList();
        public RuleActionList ThenActions = new RuleActionList();
        public RuleActionList ElseActions = new RuleActionList();

        #region IConditionRule Members

        /// <summary>
        /// Returns the Conditions field itself rather than a copy.
        /// </summary>
        RuleConditionList IConditionRule.Conditions
        {
            get { return Conditions; }
        }

        #region ILoggable

        /// <summary>
        /// The sections are written in the order conditions, then-actions, else-actions.
        /// </summary>
        public override string ToHtmlLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Conditions :  <br/>");
            builder.Append(Conditions.ToHtmlLogString());
            builder.Append("ThenActions :  <br/>");
            builder.Append(ThenActions.ToHtmlLogString());
            builder.Append("ElseActions : <br/>");
            builder.Append(ElseActions.ToHtmlLogString());
            return builder.ToString();
        }

        public override string ToLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Conditions :").AppendLine();
            builder.Append(Conditions.ToLogString());
            builder.Append("ThenActions :").AppendLine();
            builder.Append(ThenActions.ToLogString());
            builder.Append("ElseActions :").AppendLine();
            builder.Append(ElseActions.ToLogString());
            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Collects variables from all three lists in order, without removing duplicates.
        /// </summary>
        public override Core.RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            list.AddRange(Conditions.getVariablesUsed());
            list.AddRange(ThenActions.getVariablesUsed());
            list.AddRange(ElseActions.getVariablesUsed());

            return list;
        }

        #endregion
    }

    /// <summary>
    /// Rule used to test whether its conditions hold.
    /// </summary>
    public class ConditionRule : RuleBase, IConditionRule, IExecutionRule
    {
        public RuleConditionList Conditions = new RuleConditionList();
        public RuleActionList Actions = new RuleActionList();

        /// <summary>
        /// Every new instance starts with one IsSatisfiedAction in Actions, so the action list is
        /// not empty even before any other action is added.
        /// </summary>
        public ConditionRule()
        {
            // Supporting Rules.IsSatisfied 
            // does not return null when no action is applicable .. 
            this.Actions.Add(new IsSatisfiedAction());
        }

        #region IConditionRule Members

        /// <summary>
        /// Returns the Conditions field itself.
        /// </summary>
        RuleConditionList IConditionRule.Conditions
        {
            get { return Conditions; }
        }

        #region ILoggable

        /// <summary>
        /// The log output includes the IsSatisfiedAction added by the constructor.
        /// </summary>
        public override string ToHtmlLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Conditions :  <br/>");
            builder.Append(Conditions.ToHtmlLogString());
            builder.Append("Actions :  <br/>");
            builder.Append(Actions.ToHtmlLogString());
            return builder.ToString();
        }

        public override string ToLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Conditions :").AppendLine();
            builder.Append(Conditions.ToLogString());
            builder.Append("Actions :").AppendLine();
            builder.Append(Actions.ToLogString());
            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Actions include the IsSatisfiedAction added at construction.
        /// </summary>
        public override RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            list.AddRange(Conditions.getVariablesUsed());
            list.AddRange(Actions.getVariablesUsed());

            return list;
        }

        #endregion
    }
}
