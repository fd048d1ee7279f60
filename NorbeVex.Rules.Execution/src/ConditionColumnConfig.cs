/*
 * Reads a condition column's settings on top of the single-column base. Condition is the one
 * required value. A second condition, with its own parameter and value-dump form, is optional, as
 * are the first condition's parameter and value-dump form. Missing optional values stay as empty
 * strings.
 */
using NorbeVex.Rules.Utils;
using System;


namespace NorbeVex.Rules.Execution
{
    public class ConditionColumnConfig : SingleColumnConfigBase
    {
        public string Condition = "";
        public string ConditionParameter = "";
        public string ValueDumpModeCondition = "";

        public string Condition2 = "";
        public string Condition2Parameter = "";
        public string ValueDumpModeCondition2 = "";

        public ConditionColumnConfig(IHierarchicalData node):base(node)
        {
            if (node["Condition"].IsValid())
            {
                Condition = node["Condition"];
            }
            else
            {
                // A missing Condition is reported with the node name, and the field stays an empty
                // string.
                RuleAudit.GlobalLog.Exception("Condition is empty in the column '{0}'", node.Name);
            }

            if (node["ConditionParameter"].IsValid())
            {
                ConditionParameter = node["ConditionParameter"];
            }

            if (node["ValueDumpModeCondition"].IsValid())
            {
                ValueDumpModeCondition = node["ValueDumpModeCondition"];
            }

            if (node["Condition2"].IsValid())
            {
                Condition2 = node["Condition2"];
            }

            if (node["Condition2Parameter"].IsValid())
            {
                Condition2Parameter = node["Condition2Parameter"];
            }

            if (node["ValueDumpModeCondition2"].IsValid())
            {
                ValueDumpModeCondition2 = node["ValueDumpModeCondition2"];
            }
        }
     }
}
