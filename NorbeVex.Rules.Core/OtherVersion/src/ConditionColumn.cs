/*
 * Turns one decision-table cell into a rule condition by filling in the column's condition
 * templates. GetConditionFor picks a template by execution mode, puts ConditionParameter in for
 * "@p", and puts in the operator text for "@va" when the operator is shown. It then lets the cell
 * value finish the text. Range values also get a second template, and multi-select values are
 * joined with " || ".
 */
using System;

using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;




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
        /// Returns null when the cell has no valid value or when the filled-in text comes out
        /// invalid; callers must expect no condition for such cells.
        /// </summary>
        public IRuleCondition GetConditionFor(DecisionTableCell cell, ExecutionMode mode, WorkingMemory wm)
        {
            if (! cell.Value.hasValidValue())
            {
                return null;
            }

            string conditionString = null;
            string condition2String = null;

            // In value-dump mode ValueDumpModeCondition wins only when it is valid; in every other
            // case the plain Condition template is used.
            if(mode == ExecutionMode.ValueDumpMode && !ValueDumpModeCondition.IsInValid())
                conditionString = ValueDumpModeCondition;
            else
                conditionString = Condition;

            //IP for condition
            if (ConditionParameter.IsValid())
                conditionString = conditionString.Replace("@p",ConditionParameter);


            // Only the first template gets the operator text; the second template of a range keeps
            // its "@va" for the range value to fill.
            if (ShowOperator && Operator != RelationalOperator.None)
            {
                conditionString = conditionString.Replace("@va", OperatorUtil.ToRuleOperatorString(Operator));
            }

            // For a range, the second template is chosen in this order: in dump mode
            // ValueDumpModeCondition2, then ValueDumpModeCondition; otherwise, or if neither is
            // valid, Condition2, then Condition. Its "@p" uses Condition2Parameter, falling back
            // to ConditionParameter.
            if (cell.Value is IRuleValueRange)
            {
                if (mode == ExecutionMode.ValueDumpMode)
                {
                    if (ValueDumpModeCondition2.IsValid())
                        condition2String= ValueDumpModeCondition2;
                    else if (ValueDumpModeCondition.IsValid())
                        condition2String= ValueDumpModeCondition;
                }
                
                if (condition2String == null)
                {
                    if (Condition2.IsValid())
                        condition2String = Condition2;
                    else
                        condition2String = Condition;
                    
                }

                //IP for second condition
                if (Condition2Parameter.IsValid())
                    condition2String = condition2String.Replace("@p", Condition2Parameter);
                else
                    condition2String = condition2String.Replace("@p", ConditionParameter);


                conditionString = ((IRuleValueRange)cell.Value).ReplaceValueRange(conditionString, condition2String, wm);
            }
            else if (cell.Value is IMultiSelect)
            {
                conditionString = ((IMultiSelect)cell.Value).ReplaceValueUsingSeparator(conditionString, wm,
                                                                                         " || ");
            }
            else
            {
                conditionString = cell.Value.ReplaceValue(conditionString, wm);
            }

            if (conditionString.IsInValid())
            {
                return null;
            }

            // The text is wrapped in parentheses so that, when AND-ed with other conditions, it
            // stays one term; "x > 5" becomes "(x > 5)".
            return new GenericCondition("(" + conditionString + ")") { LogicalOperator = LogicalOperator.And };

        }


		/// <summary>
		/// The copy gets the base details plus all six condition fields, so every template and
		/// parameter carries over.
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
