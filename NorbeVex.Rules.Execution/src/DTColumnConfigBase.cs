/*
 * Root of the decision-table column configs; it reads the fields every column shares from a
 * configuration node. A missing DisplayName only draws a warning, and Description is optional. A
 * missing ColumnCode or ColumnCategoryCode is reported through the log's Exception call. Missing
 * values stay empty strings. Subclass constructors run after this one, so ColumnCode is already
 * set when they use it in their own messages.
 */
using NorbeVex.Rules.Utils;
using System;


namespace NorbeVex.Rules.Execution
{
    public abstract class DTColumnConfigBase
    {
        public string DisplayName = string.Empty;
        public string ColumnCode = string.Empty;
        public string Description = string.Empty;
        public string ColumnCategoryCode = string.Empty;


        public DTColumnConfigBase(IHierarchicalData node)
        {
            var log = RuleAudit.GlobalLog;

            if (node["DisplayName"].IsInValid())
            {
                log.Warning("DisplayName is empty in '{0}'", new[] { node.Name });
            }
            else
            {
                DisplayName = node["DisplayName"];
            }

             if (node["Description"].IsValid())
            {
                Description = node["Description"];
            }

            if (node["ColumnCode"].IsInValid())
            {
                log.Exception("ColumnCode is empty in '{0}'", new[] { node.Name });
            }
            else
            {
                ColumnCode = node["ColumnCode"];
            }

            if (node["ColumnCategoryCode"].IsInValid())
            {
                log.Exception("ColumnCategoryCode is empty in '{0}'", new[] { node.Name });
            }
            else
            {
                ColumnCategoryCode = node["ColumnCategoryCode"];
            }
        }

        protected string GetQualifiedClassname(string name)
        {
            // An invalid name gives an empty string rather than a bare namespace prefix. Valid
            // names are trimmed in both branches, so ' My.Cell ' becomes 'My.Cell'.
            if (name.IsInValid())
            {
                return string.Empty;
            }

            // A name with no dot is treated as a short name in NorbeVex.Rules.Core. For example,
            // "TextCell" becomes "NorbeVex.Rules.Core.TextCell".
            return name.Contains(".") ? name.Trim() : "NorbeVex.Rules.Core." + name.Trim();
        }
    }
}
