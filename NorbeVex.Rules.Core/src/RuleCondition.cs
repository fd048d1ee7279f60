/*
 * Defines two conditions. BoolDictionaryVariableCondition tests one key of a
 * BoolDictionaryVariable, showing the key's Code to people but writing its Id into rule text.
 * GenericCondition carries free rule text with a variable list that starts empty.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class BoolDictionaryVariableCondition : RuleConditionBase
    {
        public BoolDictionaryVariable Variable;

        public LookupEntry DictionaryKey;

        public BoolDictionaryVariableCondition() { }

        public BoolDictionaryVariableCondition(IStorageModel representation)
            : base(representation)
        {
        }

        /// <summary>
        /// Variable and DictionaryKey must both be set; with Variable named Flags and a key with
        /// Code "Paid" and Id "12", this gives Flags["Paid"], while ToRuleString gives Flags["12"].
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}[\"{1}\"]", Variable.Name, DictionaryKey.Code);
        }

        public override string ToRuleString()
        {
            return string.Format("{0}[\"{1}\"]", Variable.Name, DictionaryKey.Id);
        }

        public override string ToHtmlLogString()
        {
            return string.Format("{0}[\"{1}\"] <br/>", Variable.Name, DictionaryKey.Code);
        }

        public override string ToLogString()
        {
            return ToString();
        }

        public override RuleVariableList getVariablesUsed()
        {
            // Builds a new one-item list on each call.
            return new RuleVariableList { Variable };
        }
    }

    public class GenericCondition : RuleConditionBase
    {
        public string RuleText;

        public RuleVariableList VariablesUsed = new RuleVariableList();

        public GenericCondition()
        { }

        public GenericCondition(string text)
            : base(new TextRepresentation(text))
        {
            RuleText = text;

        }

        /// <summary>
        /// The trailing space also reaches ToLogString and the inherited ToRuleString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ", RuleText);
        }

        public override string ToHtmlLogString()
        {
            return string.Format("{0} <br/>", RuleText);
        }

        public override string ToLogString()
        {
            return ToString();
        }

        public override RuleVariableList getVariablesUsed()
        {
            return VariablesUsed;
        }
    }
}
