/*
 * Action column config whose DefaultCellTypeName may list several cell types, separated by commas.
 */
using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    public class FlexiActionColumnConfig: ActionColumnConfig
    {
        public FlexiActionColumnConfig(IHierarchicalData node)
            : base(node)
        {
            // The base constructor qualified the whole value at once, so here it is split and each
            // valid name is qualified on its own. For example, 'TextCell,My.Cell' gives
            // 'NorbeVex.Rules.Core.TextCell' and 'My.Cell', and the joined result replaces the
            // base value.
            StringSet defaultCellTypeNames = new StringSet(",");
            defaultCellTypeNames.StringValue = node["DefaultCellTypeName"];
            StringSet defaultCellTypeNameSet = new StringSet();
            foreach (string defaultCellTypeName in defaultCellTypeNames)
            {
                if (defaultCellTypeName.IsValid())
                {
                    defaultCellTypeNameSet.Add(GetQualifiedClassname(defaultCellTypeName));
                }
            }
            DefaultCellTypeName = defaultCellTypeNameSet.ToString();
        }
     }
}
