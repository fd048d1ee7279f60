/*
 * Gives decision tables a metadata type of their own that adds nothing to RuleMetaData.
 */
namespace NorbeVex.Rules.Core
{
    public class DecisionTableMetaData : RuleMetaData
    {
        
    }
}
