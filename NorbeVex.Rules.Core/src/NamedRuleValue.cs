/*
 * Stands for a reference to another rule: Name is shown to people, while ToRuleString emits
 * ReferredRuleRefCode into the rule text.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class NamedRuleValue : RuleValueBase
    {
        public string Name = "";
        public string ReferredRuleRefCode;

        public override string ToString()
        {
            return Name;
        }

        public override string ToRuleString()
        {
            return ReferredRuleRefCode;
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }
            // The base result is ignored; past the IsInValid check this always returns true.
            base.FromString(str);
            return true;
        }
    }
}
