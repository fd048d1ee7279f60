/*
 * Action column config that carries a required Formula. A missing one is reported and left empty.
 */
using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    public class FormulaActionColumnConfig : ActionColumnConfig
    {
        public string Formula = string.Empty;

        public FormulaActionColumnConfig(IHierarchicalData node)
            : base(node)
        {
            if (node["Formula"].IsValid())
            {
                this.Formula = node["Formula"];
            }
            else
            {
                RuleAudit.GlobalLog.Exception("Formula is empty in '{0}'", new[] { node.Name });
            }

            // This is set after the base constructor, so any IsReadOnly in the node is overridden
            // and formula columns come out read-only whatever the node says.
            IsReadOnly = true;
        }
    }
}
