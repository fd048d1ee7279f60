#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using NorbeVex.Rules.Utils;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Class containing rule conditions and actions
    /// </summary>
    public class ConditionRule : RuleBase, IConditionRule, IExecutionRule, ILoggable
    {
        /// <summary>
        /// List of conditions
        /// </summary>
        public RuleConditionList Conditions = new RuleConditionList();

        /// <summary>
        /// Action performed when conditions are satisfied
        /// </summary>
        public RuleActionList Actions = new RuleActionList();

        /// <summary>
        /// Constructor 
        /// </summary>
        public ConditionRule()
        {
            // Every new ConditionRule starts with an IsSatisfiedAction, so Actions is never empty
            // on construction. Code that adds actions appends after it.
            Actions.Add(new IsSatisfiedAction());
        }

        #region IConditionRule Members

        /// <summary>
        /// List of conditions
        /// </summary>
        RuleConditionList IConditionRule.Conditions
        {
            get
            {
                return Conditions;
            }
        }
        #endregion

        #region ILoggable Members

        /// <summary>
        /// Converts and returns the instance as a Html log string
        /// </summary>
        /// <returns>Html log string</returns>
        public override string ToHtmlLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Conditions :  <br/>");
            sb.Append(Conditions.ToHtmlLogString());
            sb.Append("Actions :  <br/>");
            sb.Append(Actions.ToHtmlLogString());
            return sb.ToString();
        }

        /// <summary>
        /// Converts and returns the instance as a log string
        /// </summary>
        /// <returns>Log string</returns>
        public override string ToLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Conditions :").AppendLine();
            sb.Append(Conditions.ToLogString());
            sb.Append("Actions :").AppendLine();
            sb.Append(Actions.ToLogString());
            return sb.ToString();
        }

        /// <summary>
        /// Collection of variables used
        /// </summary>
        /// <returns>Collection of variables</returns>
        public override RuleVariableList getVariablesUsed()
        {
            // Includes variables from the default IsSatisfiedAction as well as any added actions.
            RuleVariableList result = new RuleVariableList();
            result.AddRange(Conditions.getVariablesUsed());
            result.AddRange(Actions.getVariablesUsed());
            return result;
        }
        #endregion
    }
}
