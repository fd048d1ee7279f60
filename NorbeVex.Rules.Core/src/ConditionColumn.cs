/*
 * Turns one decision-table condition column plus a cell into a GenericCondition for rule
 * evaluation. GetConditionFor chooses the normal or value-dump template, substitutes the parameter
 * and operator placeholders, and then lets the cell value fill in its value. Range values also get
 * a second template for the upper bound. The result is parenthesised and joined to the next
 * condition with And.
 */
using System;
using System.Linq.Expressions;

using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class ConditionColumn : SingleColumnBase
    {
        public string Condition = "";
        public string ConditionParameter = "";
        public string ValueDumpModeCondition = "";
        public string Condition2 = "";
        public string Condition2Parameter = "";
        public string ValueDumpModeCondition2 = "";

        /// <summary>
        /// Returns null when the cell value is not valid or when substitution leaves an invalid
        /// string.
        /// </summary>
        public IRuleCondition GetConditionFor(DecisionTableCell cell, ExecutionMode mode, WorkingMemory wm)
        {
            if (!cell.Value.hasValidValue()) return null;
            string conditionString = null;
            string condition2String = null;

            // The value-dump template is used only in ValueDumpMode and only when it is non-empty;
            // otherwise Condition is used.
            if (mode == ExecutionMode.ValueDumpMode && !ValueDumpModeCondition.IsInValid())
                conditionString = ValueDumpModeCondition;
            else
                conditionString = Condition;

            if (ConditionParameter.IsValid())
                conditionString = conditionString.Replace("@p", ConditionParameter);

            // When the column shows an operator, "@va" is replaced with the rule operator text for
            // Operator before the value is substituted.
            if (ShowOperator && this.Operator != RelationalOperator.None)
                conditionString = conditionString.Replace("@va", OperatorUtil.ToRuleOperatorString(Operator));

            // For ranges, the second template is chosen in order: ValueDumpModeCondition2, then
            // ValueDumpModeCondition (dump mode only), then Condition2, then Condition. Note that
            // the dump-mode fallback has not had the operator replacement applied.
            if (cell.Value is IRuleValueRange)
            {
                if (mode == ExecutionMode.ValueDumpMode)
                {
                    if(ValueDumpModeCondition2.IsValid())
                        condition2String = ValueDumpModeCondition2;
                    else if(ValueDumpModeCondition.IsValid())
                        condition2String = ValueDumpModeCondition;
                }
                if (condition2String == null)
                {
                    if (Condition2.IsValid())
                        condition2String = Condition2; 
                    else
                        condition2String = this.Condition;
                }

                // Condition2Parameter wins for "@p"; otherwise ConditionParameter is reused for
                // the second bound.
                if (Condition2Parameter.IsValid())
                    condition2String = condition2String.Replace("@p", Condition2Parameter);
                else
                    condition2String = condition2String.Replace("@p", ConditionParameter);

                conditionString = ((IRuleValueRange)cell.Value).ReplaceValueRange(
                                                conditionString, condition2String, wm);

            }
            else if (cell.Value is IMultiSelect)
            {
                // Multi-select values join one condition per selected item with " || ", so any
                // match satisfies the cell.
                conditionString = ((IMultiSelect)cell.Value).ReplaceValueUsingSeparator(conditionString, wm,
                    " || ");
            }
            else
            {
                conditionString = cell.Value.ReplaceValue(conditionString, wm);
            }                

            if (conditionString.IsInValid()) return null;

            // The parentheses keep an inner "||" from binding with the And used to join column
            // conditions.
            return new GenericCondition("(" + conditionString + ")")
            {
                LogicalOperator = LogicalOperator.And
            };
        }

        /// <summary>
        /// Copies the condition templates, including the Condition2 fields, into a new column.
        /// </summary>
        public override SingleColumnBase Clone()
        {
            ConditionColumn col = new ConditionColumn();

            this.CopyDetailsTo(col);

            col.Condition = this.Condition;
            col.ConditionParameter = this.ConditionParameter;
            col.ValueDumpModeCondition = this.ValueDumpModeCondition;
            col.Condition2 = this.Condition2;
            col.Condition2Parameter = this.Condition2Parameter;
            col.ValueDumpModeCondition2 = this.ValueDumpModeCondition2;
            return col;
        }
    }
}
