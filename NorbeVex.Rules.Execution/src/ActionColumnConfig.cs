/*
 * Reads an action column's settings from a configuration node, on top of the shared single-column
 * settings that the base constructor loads first. Both action modes are parsed as enum names,
 * ignoring case. The value-dump mode falls back to the main mode. Action is demanded only when the
 * mode is UseActionGiven. A parse failure is logged as a warning and leaves that field at its
 * default enum value.
 */
using System;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    public class ActionColumnConfig : SingleColumnConfigBase
    {
        public ActionMode ActionMode;
        public ActionMode ValueDumpActionMode;
        public string Action = "";
        public string ActionParameter = "";
        public string ValueDumpModeAction = "";

        public ActionColumnConfig(IHierarchicalData node)
            : base(node)
        {
            try
            {
                if (node["ActionMode"].IsValid())
                {
                    // Enum.Parse is called with ignoreCase true, so 'useactiongiven' is read the
                    // same as 'UseActionGiven'. An unknown name throws and lands in the catch
                    // below.
                    ActionMode = (ActionMode)Enum.Parse(typeof(ActionMode), node["ActionMode"], true);
                }
                else
                {
                    ActionMode = ActionMode.UseActionGiven;
                }

            }
            catch
            {
                RuleAudit.GlobalLog.Warning("[{0}]: Error occured while parsing Actionmode in '{1}'",
                    this.ColumnCode,
                                           node.Name);
            }

            try
            {
                if (node["ValueDumpActionMode"].IsValid())
                {
                    ValueDumpActionMode = (ActionMode)Enum.Parse(typeof(ActionMode), node["ValueDumpActionMode"], true);
                }
                else
                {
                    // This copies ActionMode as already resolved, so this block must stay after
                    // the one above. If that parse failed, the copy is the enum's default value.
                    ValueDumpActionMode = this.ActionMode;
                }
            }
            catch
            {
                RuleAudit.GlobalLog.Warning("[{0}]: Error occured while parsing ValueDumpActionMode in '{1}'",
                    this.ColumnCode,
                                           node.Name);
            }

            // A missing Action is reported only when the mode uses the given action. Under any
            // other mode, Action is taken from the node as it is.
            if (node["Action"].IsInValid() && ActionMode == ActionMode.UseActionGiven)
            {
                RuleAudit.GlobalLog.Exception("[{0}]: Action is empty in '{1}'", 
                    this.ColumnCode,
                                                 node.Name);
            }
            else
            {
                Action = node["Action"];
            }
            
            if (node["ValueDumpModeAction"].IsValid())
            {
                ValueDumpModeAction = node["ValueDumpModeAction"];
            }

            if (node["ActionParameter"].IsValid())
            {
                ActionParameter = node["ActionParameter"];
            }
        }
     }
}
