using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// DTColumnContextConfig
    /// </summary>
    public class DTColumnContextConfig
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public string Code;

        /// <summary>
        /// Gets the used ruleset codes.
        /// </summary>
        /// <value>The used ruleset codes.</value>
        public List<string> UsedRulesetCodes = new List<string>();

        /// <summary>
        /// Gets the excluded ruleset codes.
        /// </summary>
        /// <value>The excluded ruleset codes.</value>
        public List<string> ExcludedRulesetCodes = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DTColumnContextConfig"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public DTColumnContextConfig(IHierarchicalData node)
        {
            // A missing Code is logged and leaves Code null, but construction continues.
            if (node["Code"].IsValid())
            {
                Code = node["Code"];
            }
            else
            {
                RuleAudit.GlobalLog.Exception("Code is empty in the Context Config '{0}'", node.Name);
            }

            PopulateScreenNameList(UsedRulesetCodes, node, "UsedRulesetCodes");
            PopulateScreenNameList(ExcludedRulesetCodes, node, "ExcludedRulesetCodes");
        }

        private void PopulateScreenNameList(List<string> lstContext, IHierarchicalData node, string attribute)
        {
            // The lists are comma separated, and each kept item is trimmed, so "A, B" gives A and
            // B.
            StringSet set = new StringSet(",");
            if (node[attribute].IsValid())
            {
                set.StringValue = node[attribute];
                foreach (string item in set)
                {
                    try
                    {
                        if (item.IsValid())
                        {
                            lstContext.Add(item.Trim());
                        }
                        else
                        {
                            // Empty items, as in "A,,B", are skipped with a warning.
                            RuleAudit.GlobalLog.Warning("Invalid string in '{0}'", node.Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure on one item is logged and the rest are still processed.
                        RuleAudit.GlobalLog.Exception("Invalid string in '{0}'", node.Name + ex.Message);
                    }
                }
            }
            else
            {
                // A missing attribute leaves the list empty and only warns.
                RuleAudit.GlobalLog.Warning(attribute + " is empty in the Context Config '{0}'", node.Name);
            }
        }
    }

    /// <summary>
    /// DTContextConfigList
    /// </summary>
    public class DTContextConfigList : List<DTColumnContextConfig>
    {
    }
}
