/*
 * Models an embedded rule with a Name, which is also exposed through INamedRule, plus an
 * OutputField string and an OutputFieldVariable; the IRule constructor sets ParentRule.
 */
namespace NorbeVex.Rules.Core
{
    public class NamedRule : HasEmbeddedRuleBase, INamedRule
    {
        public string Name;

        public string OutputField;

        public NamedRule()
        {
        }

        public NamedRule(IRule r)
        {
            this.ParentRule = r;
        }

        string INamedRule.Name
        {
            get
            {
                return this.Name;
            }
        }

        public IRuleVariable OutputFieldVariable;
    }
}
