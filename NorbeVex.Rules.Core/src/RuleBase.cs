using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Base class for all the rules
    /// </summary>
    public abstract class RuleBase : IRule, ILoggable
    {
        /// <summary>
        /// Metadata (What varibales are used) information of the rule
        /// </summary>
        public RuleMetaData MetaData;

        /// <summary>
        /// The rule Object identifier(Name and ReferenceCode) is stored here and is passed on to any call
        /// </summary>
        public RuleIdentifier Identifier = new RuleIdentifier();

        /// <summary>
        /// Parameterless Contructor
        /// </summary>
        public RuleBase()
        {
            // The metadata is created up front so UpdateMetaDataFromContents and HasVariablesFrom
            // never see it null.
            MetaData = new RuleMetaData();
        }

        /// <summary>
        /// Method to return the list of variables that are used within the rule
        /// </summary>
        /// <returns></returns>
        public abstract RuleVariableList getVariablesUsed();

        /// <summary>
        /// To update the meta information about a rule
        /// </summary>
        public virtual void UpdateMetaDataFromContents()
        {
            // The metadata is cleared before the variables are re-added, so variables no longer
            // used drop out. Without the clear, AddVariable's name check would keep stale entries.
            MetaData.ClearContentMetadata();
            RuleVariableList vars = getVariablesUsed();
            MetaData.AddVariableList(vars);
        }

        /// <summary>
        /// Check if a rule has variables from a specific source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public virtual bool HasVariablesFrom(string source)
        {
            return MetaData.HasVariablesFrom(source);
        }

        public virtual bool HasReferredRule(string referenceCode)
        {
            bool result = MetaData.HasReferredRule(referenceCode);
            // A rule counts as referring to itself, so a match on its own ReferenceCode returns
            // true even when the metadata finds nothing.
            if (result == false)
                result = ReferenceCode.IsEqualTo(referenceCode);
            return result;
        }

        /// <summary>
        /// This does nothing by default; subclasses that hold references to other rules override
        /// it.
        /// </summary>
        public virtual void UpdateReferredRule(INamedRule rule)
        {
        }

        public virtual string Name
        {
            get { return this.Identifier.Name; }
            set { this.Identifier.Name = value; }
        }
        public virtual string ReferenceCode
        {
            get { return this.Identifier.Id; }
            set { this.Identifier.Id = value; }
        }

        /// <summary>
        /// Returns a log friendly string with the details of the rule(variable names instead of values, etc),
        /// Eg: Rule1: added to '1' and Rule2
        /// </summary>
        /// <returns></returns>
        public abstract string ToHtmlLogString();

        /// <summary>
        /// Returns a log friendly string with the details of the rule(variable names instead of values, etc),
        /// Eg: Rule1: added to 'Amount' and Rule2
        /// </summary>
        /// <returns></returns>
        public abstract string ToLogString();

    }
    /// <summary>
    /// Base class for all embeddable rules
    /// </summary>
    public abstract class HasEmbeddedRuleBase : IRule, ILoggable
    {
        /// <summary>
        /// Object of type IRule - an embedded object within the current (calling) rule
        /// </summary>
        public IRule ParentRule;

        /// <summary>
        /// To update the meta information about a rule
        /// </summary>
        public void UpdateMetaDataFromContents()
        {
            this.ParentRule.UpdateMetaDataFromContents();
        }
        /// <summary>
        /// Method to return the list of variables that are used within the rule
        /// </summary>
        /// <returns></returns>
        public RuleVariableList getVariablesUsed()
        {
            return ParentRule.getVariablesUsed();
        }

        /// <summary>
        /// Check if a rule has variables from a specific source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool HasVariablesFrom(string source)
        {
            return ParentRule.HasVariablesFrom(source);
        }
        public bool HasReferredRule(string referenceCode)
        {
            return ParentRule.HasReferredRule(referenceCode);
        }
        public void UpdateReferredRule(INamedRule rule)
        {
            // The replacement is taken only when its reference code matches the current parent's.
            if (((IRule)rule).ReferenceCode.IsEqualTo(ParentRule.ReferenceCode))
            {
                // An embedded wrapper is unwrapped to its own ParentRule, so wrappers never nest.
                if (rule is HasEmbeddedRuleBase)
                    ParentRule = ((HasEmbeddedRuleBase)rule).ParentRule;
                else
                    ParentRule = rule;
            }
        }

        /// <summary>
        /// The reference code of the parent rule gets inherited as the reference code of embedded rules
        /// </summary>
        public string ReferenceCode
        {
            get { return ParentRule.ReferenceCode; }
        }

        /// <summary>
        /// Returns a log friendly string with the details of the rule(variable names instead of values, etc),
        /// Eg: Rule1: added to '1' and Rule2
        /// </summary>
        /// <returns></returns>
        public string ToHtmlLogString()
        {
            return ParentRule.ToHtmlLogString();
        }

        /// <summary>
        /// Returns a log friendly string with the details of the rule(variable names instead of values, etc),
        /// Eg: Rule1: added to 'Amount' and Rule2
        /// </summary>
        /// <returns></returns>
        public string ToLogString()
        {
            return ParentRule.ToLogString();
        }
    }
}
