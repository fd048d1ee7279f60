using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{    
    /// <summary>
    /// Class for ExpressionValue containing an expression entry
    /// ToString()      will give the readable form of the expression entry.
    /// ToRuleString()  will give the rule string representation for the contained expression.
    /// eg"Gender == "M"".
    /// </summary>
    public class ExpressionValue : RuleValueBase
    {
        /// <summary>
        /// Null means no expression is set: ToString and ToRuleString then return empty strings and
        /// hasValidValue is false.
        /// </summary>
        public ExpressionEntry   Value = null;
 
        public ExpressionList DisplayValues = new ExpressionList();

        /// <summary>
        /// To readable string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (Value != null)
            {
                return Value.ToString();
            }

            return "";
        }

        /// <summary>
        /// To rule string
        /// </summary>
        /// <returns></returns>
        public override string ToRuleString()
        {
            if (Value != null)
            {
                // The rule string is the raw expression text, while ToString gives the entry's
                // readable form.
                return Value.Expression;
            }

            return "";
        }

        public override bool FromString(string str)
        {
            // Expressions are never read from text; this always returns false.
            return false;
        }

        public override bool hasValidValue()
        {
            // A missing entry and an empty one both count as no value.
            if (Value == null || Value.IsEmpty())            
                return false;
            
            return true;
        }
    };
}
