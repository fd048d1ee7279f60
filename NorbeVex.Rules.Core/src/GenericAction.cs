/*
 * Wraps free rule text as an action: the text constructor also stores it as a TextRepresentation,
 * and display and both log methods return RuleText.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class GenericAction : RuleActionBase
    {
        public string RuleText;

        public RuleVariableList VariablesUsed = new RuleVariableList();

        /// <summary>
        /// Leaves RuleText null, which ToString renders as empty text.
        /// </summary>
        public GenericAction()
        { }

        public GenericAction(string text)
            : base(new TextRepresentation(text))
        {
            RuleText = text;

        }

        public override string ToString()
        {
            return string.Format("{0}", RuleText);
        }

        public override string ToHtmlLogString()
        {
            return ToString();
        }

        public override string ToLogString()
        {
            return ToString();
        }

        /// <summary>
        /// Returns the list itself, so changes the caller makes to it change this action's list.
        /// </summary>
        public override RuleVariableList getVariablesUsed()
        {
            return VariablesUsed; 
        }
    }
}
