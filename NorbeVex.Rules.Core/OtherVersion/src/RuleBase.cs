#region Using directives

using NorbeVex.Rules.Utils;
using System.Linq;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// An abstract base class for rule entity
    /// </summary>
    public abstract class RuleBase : IRule, ILoggable
    {
        /// <summary>
        /// Meta data for this rule
        /// </summary>
        public RuleMetaData MetaData;

        /// <summary>
        /// Rule Identifier
        /// </summary>
        public RuleIdentifier Identifier = new RuleIdentifier();

        /// <summary>
        /// Constructor
        /// </summary>
        public RuleBase()
        {
            // Every rule starts with non-null metadata, which the members below rely on.
            MetaData = new RuleMetaData();
        }

        #region ILoggable Members

        /// <summary>
        /// Retrieves the variables used in the current rule
        /// </summary>
        /// <returns>Collection of variables used</returns>
        public abstract RuleVariableList getVariablesUsed();

        /// <summary>
        /// Converts and returns the instance as a Html log string
        /// </summary>
        /// <returns>Html log string</returns>
        public abstract string ToHtmlLogString();

        /// <summary>
        /// Converts and returns the instance as a log string
        /// </summary>
        /// <returns>Log string</returns>
        public abstract string ToLogString();

        #endregion

        #region IRule Members

        /// <summary>
        /// Updates meta data based on rule 'contents'
        /// </summary>
        public virtual void UpdateMetaDataFromContents()
        {
            // Clearing comes first so that a rebuild does not keep variables the rule no longer
            // uses; the duplicate check in AddVariable would not remove them.
            MetaData.ClearContentMetadata();
            RuleVariableList list = getVariablesUsed();
            MetaData.AddVariableList(list);
        }

        /// <summary>
        /// Checks whether given variable source is referred from the current rule
        /// </summary>
        /// <param name="source">Variable source to be checked</param>
        /// <returns>Returns true when variable is referred from the current rule</returns>
        public virtual bool HasVariablesFrom(string source)
        {
            return MetaData.HasVariablesFrom(source);
        }

        /// <summary>
        /// Checks whether specified rule is referred from the current rule
        /// </summary>
        /// <param name="referenceCode">Rule refercode to be checked</param>
        /// <returns>Returns true when specified rule is referred from the current rule</returns>
        public virtual bool HasReferredRule(string referenceCode)
        {
            // A rule also counts as referring to itself when its own reference code matches.
            bool referred = MetaData.HasReferredRule(referenceCode);
            if (!referred)
                referred = ReferenceCode.IsEqualTo(referenceCode);
            return referred;
        }

        /// <summary>
        /// Updates the specified rule as referred rule while parsing rule 'contents'
        /// </summary>
        /// <param name="rule">Rule to be updated as referred rule within the current rule</param>
        /// <remarks>This method is used when parsing rule contents</remarks>
        public virtual void UpdateReferredRule(INamedRule rule)
        {

        }

        /// <summary>
        /// Name specifying this rule
        /// </summary>
        public virtual string Name
        {
            get
            {
                return Identifier.Name;
            }
            set
            {
                Identifier.Name = value;
            }
        }

        /// <summary>
        /// Reference code of this rule
        /// </summary>
        public virtual string ReferenceCode
        {
            get
            {
                // The reference code and the identifier Id are the same stored value.
                return Identifier.Id;
            }
            set
            {
                Identifier.Id = value;
            }
        }
        #endregion
    }
}
