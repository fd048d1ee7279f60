using System;

using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Base class for RuleValue
    /// </summary>
    public class RuleValueBase : IRuleValue, IFact
    {
        /// <summary>
        /// Serialization of RuleValue has to be in the format of rule string
        /// 'VariableName OP RuleValuString' which is exepcted by RuleImporter
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Falls back to object.ToString, which yields the type name; subclasses override it
            // with a readable form.
            return base.ToString();
        }

        /// <summary>
        /// Maps to serialization of RuleValue in the format of rule string
        /// Given a RuleValueTable which contains rule values with reference code
        /// instead of actual values, returns a string where reference codes are
        /// replaced with actual RuleValue's ToRuleString.
        /// </summary>
        /// <returns></returns>
        public virtual string ToRuleString()
        {
            return ToString();
        }
        public virtual bool FromString(string str)
        {
            // Base values cannot be read from text; false tells the caller nothing was taken.
            return false;
        }

        public virtual string ReplaceValue(string str, WorkingMemory wm)
        {
            // "@va" is the value placeholder in condition and action templates; every occurrence
            // is replaced with ToRuleString.
            return str.Replace ("@va", ToRuleString());
        }

        public virtual string GetActionString(string variableName)
        {
            // The placeholder is kept so ReplaceValue can fill it later. E.g. "Age" gives "Age =
            // @va".
            return string.Format("{0} = {1}",variableName,"@va");
        }

        public virtual string GetValueDumpActionString(string variableName)
        {
            return GetActionString(variableName);
        }

        public virtual object GetValueInfo(string infoCode)
        {
            // No info codes are known at this level, so null is returned for every code.
            return null;
        }

        public virtual object GetValueInfo(string infoCode, WorkingMemory wm)
        {
            return null;
        }

        public virtual bool hasValidValue()
        {
            // Base values are always considered valid.
            return true;
        }
    };
}
