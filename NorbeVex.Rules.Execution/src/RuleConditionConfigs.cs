using System;
using System.Collections.Generic;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RuleConditionConfig
    /// </summary>
    public class RuleConditionConfig
    {
        /// <summary>
        /// Gets or sets operator.
        /// </summary>
        /// <value>The operator.</value>
        public LogicalOperator Operator;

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
        /// Initializes a new instance of the <see cref="RuleConditionConfig"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public RuleConditionConfig(IHierarchicalData node)
        {
            // Text is stored even when it fails validation; the check below only logs.
            Text = node["Text"];

            if (StringExtensions.IsInValid(node["Text"]))
            {
                RuleAudit.GlobalLog.Exception("Condition Text is empty in '{0}'", node.Name);
            }

            // VariableUsed is split on commas, and entries that fail IsValid are dropped.
            StringSet set = new StringSet(",");
            set.StringValue = node["VariableUsed"];

            foreach (string text in set)
            {
                if (text.IsValid())
                {
                    VariablesUsed.Add(text);
                }
            }

            // An empty VariableUsed is logged as a warning, not an error.
            if (StringExtensions.IsInValid(node["VariableUsed"]))
            {
                RuleAudit.GlobalLog.Warning("Condition VariableUsed is empty in '{0}'", node.Name);
            }

            // Without an Operator attribute the field keeps the enum default value.
            if (node["Operator"].IsValid())
            {
                // This parse is case sensitive, and an unknown name makes Enum.Parse throw and
                // abort construction.
                Operator = (LogicalOperator)Enum.Parse(typeof(LogicalOperator), node["Operator"]);
            }
        }
    }

    /// <summary>
    /// RuleConditionConfigList
    /// </summary>
    public class RuleConditionConfigList : List<RuleConditionConfig>
    {
    }

}
