/*
 * Turns one decision-table action column plus a cell into an executable action string. Initialise
 * fills the Action and ValueDumpModeAction templates from the chosen ActionModes. GetActionFor
 * then rebuilds those templates for the cell's value, picks one by execution mode, substitutes the
 * parameter and value placeholders, and wraps the result in a GenericAction. The templates are
 * instance fields that GetActionFor overwrites, so each call leaves them set for the next call.
 */
using System;
using System.Text;
using System.Linq;
using System.Linq.Expressions;

using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class ActionColumn : SingleColumnBase
    {
        public string Action = "";
        public string ActionParameter = "";
        /// <summary>
        /// Template used in value-dump mode; it is used only when it holds a valid string.
        /// </summary>
        public string ValueDumpModeAction = "";
        public ActionMode ActionMode;
        public ActionMode ValueDumpActionMode;

        /// <summary>
        /// For any mode other than UseActionGiven, the base templates are replaced by the
        /// predefined ones, so hand-written text survives only under UseActionGiven.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();
            if (ActionMode != ActionMode.UseActionGiven)
            {
                this.Action = getPredefinedAction(ActionMode);
            }
            if (ValueDumpActionMode != ActionMode.UseActionGiven)
            {
                this.ValueDumpModeAction = getPredefinedAction(ValueDumpActionMode);
            }
        }

        /// <summary>
        /// Returns null when the cell has no valid value or when the final string is invalid.
        /// Otherwise it returns a GenericAction built from the chosen template after parameter and
        /// value substitution.
        /// </summary>
        public IRuleAction GetActionFor(DecisionTableCell cell, ExecutionMode mode, WorkingMemory wm)
        {
            if (cell.Value == null || !cell.Value.hasValidValue())
                return null;

            String clipkey = null;

            // The cell value is added to the working memory clipboard, and the returned key is
            // baked into the template that reads it back.
            if (ActionMode == ActionMode.AssignObjectItselfToDataList)
            {
                clipkey = wm.Clipboard.Add(cell.Value);
                this.Action = getPredefinedAction(ActionMode, clipkey);
            }

            if (ValueDumpActionMode == ActionMode.AssignObjectItselfToDataList)
            {
                // Reuses the key from the main action when there is one, so one cell value is put
                // on the clipboard only once.
                if (clipkey.IsInValid()) clipkey = wm.Clipboard.Add(cell.Value);
                this.ValueDumpModeAction = getPredefinedAction(ValueDumpActionMode, clipkey);
            }

            if (ActionMode == ActionMode.AssignMultiValueToDataList)
            {
                this.Action = getPredefinedAction(ActionMode);
            }

            if (ValueDumpActionMode == ActionMode.AssignMultiValueToDataList)
            {
                this.ValueDumpModeAction = getPredefinedAction(ValueDumpActionMode);
            }

            // The cell value itself writes the template, keyed by the column's VariableName.
            if (ActionMode == ActionMode.LetRuleValueAssignActionString)
            {
                this.Action = cell.Value.GetActionString(VariableName);
            }

            if (ValueDumpActionMode == ActionMode.LetRuleValueAssignActionString)
            {
                this.ValueDumpModeAction = cell.Value.GetValueDumpActionString(VariableName);
            }

            // handle nulls
            if (Action.IsInValid())
                this.Action = getPredefinedAction(ActionMode);
            // The value-dump template is refilled only for non-UseActionGiven modes; an empty
            // hand-written dump template stays empty, and the normal Action is used instead.
            if (ValueDumpModeAction.IsInValid() && ValueDumpActionMode != ActionMode.UseActionGiven)
                this.ValueDumpModeAction = getPredefinedAction(ValueDumpActionMode);

            // get applicable action
            string actionString = null;
            // Example: in ValueDumpMode with an empty ValueDumpModeAction, actionString falls back
            // to Action.
            if (mode == ExecutionMode.ValueDumpMode && !ValueDumpModeAction.IsInValid())
                actionString = ValueDumpModeAction;
            else
                actionString = Action;

            // substitute parameters
            if (ActionParameter.IsValid())
                actionString = actionString.Replace("@p", ActionParameter);

            // Values with reference codes first have their reference and old-reference codes
            // substituted, and then the value itself. Multi-select values are joined with " ; ".
            if (cell.Value is IRuleValueWithReference)
            {
                actionString = ((IRuleValueWithReference)cell.Value).ReplaceReferenceCode(actionString);
                actionString = ((IRuleValueWithReference)cell.Value).ReplaceOldReferenceCode(actionString);
                actionString = cell.Value.ReplaceValue(actionString, wm);
            }
            else if (cell.Value is IMultiSelect)
            {
                actionString = ((IMultiSelect)cell.Value).ReplaceValueUsingSeparator(actionString, wm, " ; ");
            }
            else
            {
                actionString = cell.Value.ReplaceValue(actionString, wm);
            }

            // An empty result yields no action rather than an empty GenericAction.
            if (actionString.IsInValid()) return null;

            return new GenericAction(actionString);
        }

        private string getPredefinedAction(ActionMode mode, params string[] args)
        {
            StringBuilder builder = new StringBuilder();
            switch (mode)
            {
                case ActionMode.AddValueToStringList:
                    return "slist.Add(@va)";
                case ActionMode.AssignMultiValueToDataList:
                    // Example: with VariableName "Age" this gives ((DataList)Dict["dlist"])["Age"]
                    // = @va.
                    return string.Format(@"((DataList)Dict[""dlist""]).AddAsStringList(""{0}"",{1})", VariableName, "@va");
                case ActionMode.AssignParameterToDataList:
                    return "dlist[\"" + VariableName + "\"] = \"@p\"";
                case ActionMode.AssignValueToDataList:
                    return string.Format(@"((DataList)Dict[""dlist""])[""{0}""] = {1}", VariableName, "@va");
                case ActionMode.AssignValueAndRefCodeToDataList:
                    builder.Append("dlist[\"" + VariableName + "\"] = @va;");
                    builder.Append("dlist[\"" + VariableName + "Ref\"] = \"@rc\";");
                    builder.Append("dlist[\"" + VariableName + "OldRef\"] = \"@orc\";");
                    return builder.ToString();
                case ActionMode.AssignObjectItselfToDataList:
                    // Without a clipboard key the template is empty; Initialise calls it this way,
                    // and GetActionFor supplies the key.
                    if (args.Length > 0)
                        return string.Format(@"((DataList)Dict[""dlist""])[""{0}""] = ((Clipboard)Dict[""Clipboard""])[""{1}""]", VariableName, args[0]);
                    else
                        return string.Empty;
                case ActionMode.AddNewRowInDataList:
                    return @"((DataList)Dict[""dlist""]).NewRow()";
                case ActionMode.LetRuleValueAssignActionString:
                    // A throwaway instance of DefaultCellType supplies the default action string.
                    if (DefaultCellType != null)
                        return ((IRuleValue)DynamicType.CreateInstance(DefaultCellType)).GetActionString(VariableName);
                    return string.Empty;
                case ActionMode.Halt:
                    return "Halt";
                case ActionMode.UseActionGiven:
                    return "@va";
            }
            return string.Empty;
        }
        /// <summary>
        /// Copies the base column details and all five action fields.
        /// </summary>
        public void CopyDetailsTo(ActionColumn col)
        {
            base.CopyDetailsTo(col);
            col.Action = this.Action;
            col.ValueDumpModeAction = this.ValueDumpModeAction;
            col.ActionParameter = this.ActionParameter;
            col.ActionMode = this.ActionMode;
            col.ValueDumpActionMode = this.ValueDumpActionMode;
        }
        /// <summary>
        /// The clone gets the current templates, including any left by the last GetActionFor call.
        /// </summary>
        public override SingleColumnBase Clone()
        {
            ActionColumn col = new ActionColumn();
            this.CopyDetailsTo(col);
            return col;
        }
    }
}
