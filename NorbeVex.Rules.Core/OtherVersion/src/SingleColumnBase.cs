/*
 * Builds rule actions from decision-table cells and gives a filtered list type for single columns.
 * ActionColumn keeps an action template and a value-dump template, each set directly or produced
 * by getPredefinedAction from an ActionMode. Initialise fills them in ahead of time, and
 * GetActionFor refreshes them per cell, picks one by execution mode, puts ActionParameter in for
 * "@p", and lets the cell value fill in the rest. SingleColumnList initialises and filters its
 * columns.
 */
using NorbeVex.Rules.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Core
{
    public class ActionColumn : SingleColumnBase
    {
        public string Action = "";
        public string ActionParameter = "";
        public string ValueDumpModeAction = "";

        public ActionMode ActionMode = ActionMode.UseActionGiven;
        public ActionMode ValueDumpActionMode = ActionMode.UseActionGiven;

        /// <summary>
        /// Predefined templates replace any given text here, except for UseActionGiven, which keeps
        /// Action or ValueDumpModeAction as set.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();
            if (ActionMode != ActionMode.UseActionGiven)
                Action = getPredefinedAction(ActionMode);
            if (ValueDumpActionMode != ActionMode.UseActionGiven)
                ValueDumpModeAction = getPredefinedAction(ValueDumpActionMode);
        }

        /// <summary>
        /// Unlike conditions, a null cell value is also checked here; either case returns null.
        /// </summary>
        public IRuleAction GetActionFor(DecisionTableCell cell, ExecutionMode mode, WorkingMemory wm)
        {
            if (cell.Value == null || !cell.Value.hasValidValue())
            {
                return null;
            }

            string clipBoardKey = null;
            // The cell value is stored in the working-memory clipboard, and the generated action
            // reads it back by the returned key. The template is written back into Action, so it
            // stays on the column until the next call replaces it.
            if (ActionMode == ActionMode.AssignObjectItselfToDataList)
            {
                clipBoardKey = wm.Clipboard.Add(cell.Value);
                Action = getPredefinedAction(ActionMode, clipBoardKey);
            }

            
            // The dump-mode action reuses the key made above when there is one, so the same value
            // is not added to the clipboard twice.
            if (ValueDumpActionMode == ActionMode.AssignObjectItselfToDataList)
            {
                if(clipBoardKey.IsInValid())
                    clipBoardKey = wm.Clipboard.Add(cell.Value);
                ValueDumpModeAction = getPredefinedAction(ValueDumpActionMode, clipBoardKey);
            }

            if (ActionMode == ActionMode.LetRuleValueAssignActionString)
            {
                Action =  cell.Value.GetActionString(VariableName);
            }

            
            if (ValueDumpActionMode == ActionMode.LetRuleValueAssignActionString)
            {
                ValueDumpModeAction =  cell.Value.GetValueDumpActionString(VariableName);
            }

            // If the action is still invalid, for example when the value gave no action string,
            // the mode's predefined template is used instead.
            if (Action.IsInValid())
            {
                Action = getPredefinedAction(ActionMode);
            }
            if (ValueDumpModeAction.IsInValid() && ValueDumpActionMode != ActionMode.UseActionGiven)
            {
                ValueDumpModeAction = getPredefinedAction(ValueDumpActionMode);
            }


            string actionString = null;

            // The dump-mode action is used only in value-dump mode and only when it is valid;
            // otherwise Action is used.
            if (mode == ExecutionMode.ValueDumpMode && !ValueDumpModeAction.IsInValid())
            {
                actionString = ValueDumpModeAction;
            }
            else
            {
                actionString = Action;
            }

            //IP for action
            if (ActionParameter.IsValid())
            {
                actionString = actionString.Replace("@p", ActionParameter);
            }

            // For values with references, the reference code and the old reference code are filled
            // in before the value itself, which matches the "@rc" and "@orc" slots of
            // AssignValueAndRefCodeToDataList.
            if (cell.Value is IRuleValueWithReference)
            {
                actionString = ((IRuleValueWithReference)cell.Value).ReplaceReferenceCode(actionString);
                actionString = ((IRuleValueWithReference)cell.Value).ReplaceOldReferenceCode(actionString);
                actionString = cell.Value.ReplaceValue(actionString, wm);
            }
            else if (cell.Value is IMultiSelect)
            {
                // Multi-select values join their parts with " ; " here, where conditions use " ||
                // ".
                actionString = ((IMultiSelect)cell.Value).ReplaceValueUsingSeparator(actionString, wm, " ; ");
            }
            else
            {
                actionString = cell.Value.ReplaceValue(actionString, wm);
            }
            if (actionString.IsInValid())
            {
                return null;
            }


            return new GenericAction(actionString);

        }

        private string getPredefinedAction(ActionMode mode, params string[] args)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            switch (mode)
            {
                case ActionMode.AddValueToStringList:
                    return "slist.Add(@va)";
                case ActionMode.AssignMultiValueToDataList:
                    return "dlist.AddAsStringList(\"" + this.VariableName + "\", @va)";
                case ActionMode.AssignParameterToDataList:
                    return "dlist[\"" + this.VariableName + "\"] = \"@p\"";
                case ActionMode.AssignValueToDataList:
                    return "((DataList)Dict[\"dlist\"])[\"" + this.VariableName + "\"] = " + "@va";
                case ActionMode.AssignValueAndRefCodeToDataList:
                    sb.Append("dlist[\"" + this.VariableName + "\"] = @va;");
                    sb.Append("dlist[\"" + this.VariableName + "Ref\"] = \"@rc\";");
                    sb.Append("dlist[\"" + this.VariableName + "OldRef\"] = \"@orc\";");
                    return sb.ToString();
                // Needs the clipboard key as args[0]; without it, an empty string is returned.
                case ActionMode.AssignObjectItselfToDataList:
                    if (args.Length > 0)
                        return "((DataList)Dict[\"dlist\"])[\"" + this.VariableName + "\"] = " + "((Clipboard)Dict[\"Clipboard\"])[\"" + args[0] + "\"]";
                    return string.Empty;
                case ActionMode.AddNewRowInDataList:
                    return "((DataList)Dict[\"dlist\"]).NewRow()";
                // Builds a throwaway instance of DefaultCellType so that type can supply the
                // action string; gives an empty string when no type is set.
                case ActionMode.LetRuleValueAssignActionString:
                    if (DefaultCellType != null)
                    {
                        IRuleValue ruleInstance = (IRuleValue)DynamicType.CreateInstance(DefaultCellType);
                        return ruleInstance.GetActionString(VariableName);
                    }
                    return string.Empty;
                case ActionMode.Halt:
                    return "Halt";
                // The template is only the value placeholder, so the cell value's own text becomes
                // the whole action.
                case ActionMode.UseActionGiven:
                    return "@va";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Takes an ActionColumn, so subclasses that call CopyDetailsTo with their own type get the
        /// base details plus all five action fields.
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

        public override SingleColumnBase Clone()
        {
            ActionColumn col = new ActionColumn();
            CopyDetailsTo(col);
            return col;
        }
    }
    public class SingleColumnList : List<SingleColumnBase>
    {
        public void Initialise()
        {
            foreach (var c in this)
            {
                c.Initialise();
            }
        }
        
        /// <summary>
        /// Returns a new SingleColumnList of the matching columns in their original order.
        /// </summary>
        public SingleColumnList GetAll(Func<SingleColumnBase,bool> filter)
        {
            SingleColumnList list = new SingleColumnList();
            IEnumerable<SingleColumnBase> result = this.Where(x => filter(x));
            list.AddRange(result);
            return list;
        }

        /// <summary>
        /// Returns the first column the filter accepts, or null when none does.
        /// </summary>
        public SingleColumnBase Get(Func<SingleColumnBase, bool> filter)
        {
            SingleColumnBase _base = this.Where(x => filter(x)).FirstOrDefault();
            return _base;
        }
    }
}
