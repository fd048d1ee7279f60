/*
 * Column config that groups other column configs in ColumnConfigs, after the shared base fields
 * are read from the node.
 */
using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    public class ColumnGroupingConfig : DTColumnConfigBase
    {
        public DTColumnConfigList ColumnConfigs = new DTColumnConfigList();
        public ColumnGroupingConfig(IHierarchicalData node)
            : base(node)
        {
        }
    }
}
