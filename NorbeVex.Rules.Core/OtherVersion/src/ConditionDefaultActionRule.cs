#region Using directives

using System.Collections.Generic;
using System.Text;
using NorbeVex.Rules.Utils;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Class containing rule conditions, action and display text
    /// </summary>
    public class ConditionDefaultActionRule : RuleBase, IConditionRule, IExecutionRule, ILoggable
    {
        /// <summary>
        /// List of conditions
        /// </summary>
        public RuleConditionList Conditions = new RuleConditionList();

        /// <summary>
        /// List of actions
        /// </summary>
        public RuleActionList Actions = new RuleActionList();

        /// <summary>
        /// Rule description to be displayed
        /// </summary>
        public string ActionDisplayText;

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
            // Output has only conditions and actions; ActionDisplayText is not included in the
            // logs.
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
        /// Retrieves the variables used in the current rule
        /// </summary>
        /// <returns>Collection of variables used</returns>
        public override RuleVariableList getVariablesUsed()
        {
            // ActionDisplayText contributes no variables to the metadata.
            RuleVariableList result = new RuleVariableList();
            result.AddRange(Conditions.getVariablesUsed());
            result.AddRange(Actions.getVariablesUsed());
            return result;
        }
        #endregion
    }
}
