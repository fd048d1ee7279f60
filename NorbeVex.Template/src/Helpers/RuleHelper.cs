using NorbeVex.Rules.Execution;
using System.Text;
using NorbeVex.Template.Model;
using System.Collections.Generic;

namespace NorbeVex.Template.Helpers
{
    /// <summary>
    /// Executes rules from ruleSetCode
    /// </summary>
    public static class RuleHelper
    {
        /// <summary>
        /// Executes rules from ruleSetCode
        /// </summary>
        /// <param name="ruleSetCode">The ruleset</param>
        /// <param name="tenantId">The tenant</param>
        /// <param name="inputXml">The inputXml</param>
        /// <param name="inputObjects">Additional inputs</param>
        /// <returns></returns>
        public static string Rule(string ruleSetCode, string tenantId, string inputXml, object[] inputObjects = null)
        {
            // The sandbox is fetched before inputs are built, but a null sandbox still only yields
            // an empty string at the end.
            var sandbox = NorbeVex.Rules.Execution.Rules.GetSandbox(tenantId);

            var inputBuilder = new StringBuilder();
            var filteredInputObjects = new List<object>();

            if (!string.IsNullOrEmpty(inputXml))
                inputBuilder.Append(inputXml);

            if (inputObjects != null)
            {
                // All objects are copied first; PlaceholderXml entries are then removed so only
                // non-XML objects go to the rule.
                filteredInputObjects.AddRange(inputObjects);
                foreach (var inputObject in inputObjects)
                {
                    if (inputObject is PlaceholderXml)
                    {
                        // The XML of every PlaceholderXml is concatenated in order after inputXml.
                        inputBuilder.Append((inputObject as PlaceholderXml).Xml);
                        filteredInputObjects.Remove(inputObject);
                    }
                }

                // Wraps in a single root when there may be several XML fragments, e.g. inputXml
                // plus one placeholder gives "<root>……</root>". It counts only XML inputs, so
                // plain objects never cause a wrap.
                if ((string.IsNullOrEmpty(inputXml) ? 0 : 1) + (inputObjects.Length - filteredInputObjects.Count) > 1)
                {
                    inputBuilder.Insert(0, "<root>");
                    inputBuilder.Append("</root>");
                }
            }

            // Non-XML objects are passed separately as the rule's extra inputs.
            return sandbox == null ? string.Empty : new XmlInputRule(sandbox, ruleSetCode, inputBuilder.ToString(), null, filteredInputObjects.ToArray()).Execute();
        }
    }
}
