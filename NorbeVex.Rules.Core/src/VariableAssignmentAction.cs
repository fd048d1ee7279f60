/*
 * Models an action that relates Variable to Value through Operator, which both constructors set to
 * EqualTo. Each string form follows the pattern name, operator, value and returns an empty string
 * if Variable or Value is missing. The forms differ in how the operator and value are rendered.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class VariableAssignmentAction : RuleActionBase
    {
        public Variable Variable;

        public IRuleValue Value;

        public RelationalOperator Operator;

        public VariableAssignmentAction() : base()
        {
            this.Operator = RelationalOperator.EqualTo;
        }

        public VariableAssignmentAction(IStorageModel representation) : base(representation)
        {
            this.Operator = RelationalOperator.EqualTo;
        }

        /// <summary>
        /// Uses the value's display form, Value.ToString, rather than its rule form.
        /// </summary>
        public override string ToString()
        {
            if (this.Variable == null || this.Value == null)
            {
                return string.Empty;
            }
            return string.Format("{0} {1} {2}", this.Variable.Name, UIUtil.GetRuleOperatorForRelationalOperator(this.Operator), this.Value.ToString());
        }

        /// <summary>
        /// Emits the form meant for rule text, using Value.ToRuleString.
        /// </summary>
        public override string ToRuleString()
        {
            if (this.Variable == null || this.Value == null)
            {
                return string.Empty;
            }
            return string.Format("{0} {1} {2}", this.Variable.Name, UIUtil.GetRuleOperatorForRelationalOperator(this.Operator), this.Value.ToRuleString());
        }

        /// <summary>
        /// Only the operator uses its HTML display form; the value stays in rule form.
        /// </summary>
        public override string ToHtmlLogString()
        {
            if (this.Variable == null || this.Value == null)
            {
                return string.Empty;
            }
            return string.Format("{0} {1} {2}", this.Variable.Name, UIUtil.GetHtmlDisplayString(this.Operator), this.Value.ToRuleString());
        }

        public override string ToLogString()
        {
            return this.ToString();
        }

        /// <summary>
        /// Lists only the assigned Variable, not any used by Value. A null Variable gives an empty
        /// list, because RuleVariableList.Add drops null.
        /// </summary>
        public override RuleVariableList getVariablesUsed()
        {
            return new RuleVariableList { this.Variable };
        }
    }
}
