using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Object holding the identification information of a rule
    /// </summary>
    public class RuleIdentifier : IIdentifier<RuleIdentifier>
    {
        /// <summary>
        /// The name of the rule
        /// </summary>
        public string Name;
        /// <summary>
        /// Reference id of the rule - an unique identifier
        /// </summary>
        public string Id;

        /// <summary>
        /// Every new identifier gets a fresh Id. Deserialisation or callers may overwrite it
        /// afterwards.
        /// </summary>
        public RuleIdentifier()
        {
            Id = IdGenerator.GenerateNewRuleId();
        }
        /// <summary>
        /// Used to identify the whether the Identifier (this instance) is the same as the one specified
        /// </summary>
        /// <param name="rid"></param>
        /// <returns></returns>
        public bool IsIdentical(RuleIdentifier rid)
        {
            // Name and Id must both match. A null rid throws here.
            if (rid.Name.IsNotEqualTo(Name)) return false;
            if (rid.Id.IsNotEqualTo(Id)) return false;
            return true;
        }

    }
}
