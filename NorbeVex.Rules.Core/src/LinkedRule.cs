/*
 * Models an embedded rule that can be tied to an enclosing rule passed as ParentRule.
 */
namespace NorbeVex.Rules.Core
{
    public class LinkedRule : HasEmbeddedRuleBase
    {
        public LinkedRule()
        {
        }

        public LinkedRule(IRule r)
        {
            this.ParentRule = r;
        }
    }
}
