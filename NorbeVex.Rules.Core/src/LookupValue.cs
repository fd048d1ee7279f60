/*
 * Holds a chosen lookup entry: ToString shows the entry itself, ToRuleString writes its Id in
 * double quotes, and a null Value gives empty text from both.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class LookupValue : RuleValueBase
    {
        public LookupEntry Value;

        public LookupList DisplayValues = new LookupList();

        #region RuleValueBase Members

        public override string ToString()
        {
            return (Value != null) ? string.Format("{0}", Value.ToString()) : "";
        }

        public override string ToRuleString()
        {
            return (Value != null) ? "\"" + Value.Id + "\"" : "";
        }

        /// <summary>
        /// Text input is never accepted; this always returns false and leaves Value unchanged.
        /// </summary>
        public override bool FromString(string str)
        {
            return false;
        }

        public override bool hasValidValue()
        {
            return Value != null && !Value.IsEmpty();
        }
        #endregion
    }
}
