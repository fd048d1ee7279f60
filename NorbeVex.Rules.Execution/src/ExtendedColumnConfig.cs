/*
 * Single-column config for extended fields that adds a required EntityIdentifier. When it is
 * missing, this is reported and the field stays empty.
 */
using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    public class ExtendedColumnConfig : SingleColumnConfigBase
    {
        public string EntityIdentifier = "";

        public ExtendedColumnConfig(IHierarchicalData node)
            : base(node)
        {
            if (node["EntityIdentifier"].IsValid())
            {
                this.EntityIdentifier = node["EntityIdentifier"];
            }
            else
            {
                RuleAudit.GlobalLog.Exception("EntityIdentifier is empty in the column '{0}'", new[] { node.Name });
            }
        }
    }
}
