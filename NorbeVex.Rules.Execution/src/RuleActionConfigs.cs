using System;
using System.Collections.Generic;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RuleActionConfig
    /// </summary>
    public class RuleActionConfig
    {
        /// <summary>
        /// Gets or sets text.
        /// </summary>
        /// <value>The text.</value>
        public string Text = String.Empty;

        /// <summary>
        /// Gets the variables used.
        /// </summary>
        /// <value>The variables used.</value>
        public List<string> VariablesUsed = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleActionConfig"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public RuleActionConfig(IHierarchicalData node)
        {
            // Text is assigned before validation, so an empty or missing value is still stored and
            // the object is always built.
            Text = node["Text"];

            // An empty Text is logged as an exception but does not stop construction.
            if (StringExtensions.IsInValid(node["Text"]))
            {
                RuleAudit.GlobalLog.Exception("Condition Text is empty in '{0}'", node.Name);
            }

            // VariableUsed is a comma separated list, for example "a,b" gives two entries.
            StringSet set = new StringSet(",");
            set.StringValue = node["VariableUsed"];

            foreach (string text in set)
            {
                // Entries that fail IsValid are skipped, so "a,,b" yields only a and b.
                if (text.IsValid())
                {
                    VariablesUsed.Add(text);
                }
            }

            // A missing VariableUsed only warns and leaves VariablesUsed empty.
            if (StringExtensions.IsInValid(node["VariableUsed"]))
            {
                RuleAudit.GlobalLog.Warning("Condition VariableUsed is empty in '{0}'", node.Name);
            }
        }
    }

    /// <summary>
    /// RuleActionConfigList
    /// </summary>
    public class RuleActionConfigList : List<RuleActionConfig>
    {
    }
}
