using System;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// ConditionDefaultRuleConfig
    /// </summary>
    public class ConditionDefaultRuleConfig : DefaultRuleConfigBase
    {
        /// <summary>
        /// Gets or sets operator.
        /// </summary>
        /// <value>The operator.</value>
        public LogicalOperator Operator;

        /// <summary>
        /// Gets the conditions.
        /// </summary>
        /// <value>The conditions.</value>
        public RuleConditionConfigList Conditions = new RuleConditionConfigList();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionDefaultRuleConfig"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public ConditionDefaultRuleConfig(IHierarchicalData node)
            :
            base(node)
        {
            // The rule node is expected to have a Conditions child that holds the operator and one
            // child node per condition.
            IHierarchicalData conditionsNode = node.getChild("Conditions");

            // The operator is parsed case insensitively here and defaults to And when it is
            // absent.
            if (conditionsNode["Operator"].IsValid())
            {
                Operator = (LogicalOperator)Enum.Parse(typeof(LogicalOperator), conditionsNode["Operator"], true);
            }
            else
            {
                Operator = LogicalOperator.And;
            }

            RuleConditionConfig condition = null;

            // Every child of Conditions becomes a condition, whatever its node name.
            foreach (IHierarchicalData child in conditionsNode)
            {
                condition = new RuleConditionConfig(child);
                Conditions.Add(condition);
            }

            // A rule with no conditions is logged but still built.
            if (Conditions.Count == 0)
            {
                RuleAudit.GlobalLog.Exception("No Condition is available in '{0}'", node.Name);
            }
        }
    }
}
