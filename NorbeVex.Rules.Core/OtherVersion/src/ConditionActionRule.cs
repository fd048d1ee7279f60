#region Using directives

using System.Collections.Generic;
using System.Text;
using NorbeVex.Rules.Utils;
using System.Xml.Serialization;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Class containing rule conditions
    /// </summary>
    public class ConditionActionRule : RuleBase, IConditionRule, IExecutionRule, ILoggable
    {
        #region Declarations

        /// <summary>
        /// List of conditions
        /// </summary>
        public RuleConditionList Conditions = new RuleConditionList();

        /// <summary>
        /// List of then actions
        /// </summary>
        public RuleActionList ThenActions = new RuleActionList();

        /// <summary>
        /// List of else actions
        /// </summary>
        public RuleActionList ElseActions = new RuleActionList();

        #endregion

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
            // The section order is conditions, then-actions, else-actions; empty lists still
            // produce their headings.
            StringBuilder sb = new StringBuilder();
            sb.Append("Conditions :  <br/>");
            sb.Append(Conditions.ToHtmlLogString());
            sb.Append("ThenActions :  <br/>");
            sb.Append(ThenActions.ToHtmlLogString());
            sb.Append("ElseActions : <br/>");
            sb.Append(ElseActions.ToHtmlLogString());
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
            sb.Append("ThenActions :").AppendLine();
            sb.Append(ThenActions.ToLogString());
            sb.Append("ElseActions :").AppendLine();
            sb.Append(ElseActions.ToLogString());
            return sb.ToString();
        }

        /// <summary>
        /// Retrieves the variables used in the current rule
        /// </summary>
        /// <returns>Collection of variables used</returns>
        public override RuleVariableList getVariablesUsed()
        {
            // Duplicates across conditions and actions are kept here; the metadata removes them by
            // name.
            RuleVariableList result = new RuleVariableList();
            result.AddRange(Conditions.getVariablesUsed());
            result.AddRange(ThenActions.getVariablesUsed());
            result.AddRange(ElseActions.getVariablesUsed());
            return result;
        }

        #endregion
    }
}
