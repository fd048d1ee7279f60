/*
 * Grouping column config for generated columns. It names the variable that drives generation and
 * the columns to update while generating. The variable name is required and reported when missing.
 * The update list is optional and stays empty when missing.
 */
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System;
using System.Collections.Generic;


namespace NorbeVex.Rules.Execution
{
    public class DynamicColumnGroupingConfig : ColumnGroupingConfig
    {
        public string VariableNameToUseForGenerating;
        public List<string> ColumnsToUpdateWhileGenerating = new List<string>();

        public DynamicColumnGroupingConfig(IHierarchicalData node)
            : base(node)
        {
            if (node["VariableNameToUseForGenerating"].IsValid())
            {
                VariableNameToUseForGenerating = node["VariableNameToUseForGenerating"];
            }
            else
            {
                RuleAudit.GlobalLog.Exception("VariableNameToUseForGenerating is empty in the column '{0}'", new[] { node.Name });
            }

            if (node["ColumnsToUpdateWhileGenerating"].IsValid())
            {
                // The value is split on commas by StringSet, so 'Price,Qty' gives two entries, and
                // each entry is copied into the list.
                StringSet columnsToUpdateWhileGenerating = new StringSet(",");
                columnsToUpdateWhileGenerating.StringValue = node["ColumnsToUpdateWhileGenerating"];
                foreach (string columnToUpdate in columnsToUpdateWhileGenerating)
                {
                    ColumnsToUpdateWhileGenerating.Add(columnToUpdate);
                }
            }
        }
    }
}
