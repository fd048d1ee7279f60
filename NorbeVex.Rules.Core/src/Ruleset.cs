/*
 * Serialisable ruleset that converts to and from XML through XmlRepresentation with a fixed format
 * version, and copies itself by that round trip. Its update methods pass a change to each rule in
 * turn, and its log methods write the identifier, the fetch level and each rule's HTML log text.
 */
using System.Text;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// WARNING: Never change the storage version of any Rule/RuleVariable etc to reduce hassle with backward compatiblities!!!!
    /// </summary>
    [System.Serializable]
    public class Ruleset : RulesetBase, ILoggable
    {
        /// <summary>
        /// Passed to both ToXML and FromXML so that writing and reading agree on the format.
        /// </summary>
        private const int XmlSerialisationVersion = 1;

        /// <summary>
        /// Starts non-null, so the log methods can call ToString on it right after construction.
        /// </summary>
        public RulesetIdentifier Identifier = new RulesetIdentifier();

        public FetchedRulesetLevel FetchedRulesetLevel;

        public static Ruleset FromXML(string xml)
        {
            // The cast throws InvalidCastException if the XML yields an object that is not a
            // Ruleset.
            return (Ruleset)XmlRepresentation.FromXML(xml, XmlSerialisationVersion);
        }

        public string ToXML()
        {
            return XmlRepresentation.ToXML<Ruleset>(this, XmlSerialisationVersion);
        }

        public Ruleset Clone()
        {

            // The copy is built fresh from the XML text, so it carries only what ToXML writes.
            return Ruleset.FromXML(ToXML());
        }


        /// <summary>
        /// calls UpdateMetaDataFromContents() for all rules
        /// </summary>
        public void UpdateMetaDataFromContents()
        {
            foreach (IRule r in this)
            {
                r.UpdateMetaDataFromContents();
            }
        }


        public void UpdateReferredRule(INamedRule namedrule)
        {
            foreach (IRule r in this)
            {
                r.UpdateReferredRule(namedrule);
            }
        }

        public void UpdateDynamicColumns(Variable var)
        {
            // Only IDecisionTableRule rules receive the variable; other rules are left as they
            // are.
            foreach (IRule r in this)
            {
                if (r is IDecisionTableRule)
                {
                    ((IDecisionTableRule)r).UpdateDynamicColumns(var);
                }
            }
        }

        #region ILoggable Members

        /// <summary>
        /// Generates Log string
        /// </summary>
        /// <returns></returns>
        public string ToHtmlLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Identifier : {0} <br/>", Identifier.ToString());
            sb.AppendFormat("FetchedRulesetLevel : {0} <br/>", FetchedRulesetLevel.ToString());

            // Rules appear in list order, one per entry, each prefixed "Rule : ".
            foreach (IRule r in this)
            {
                sb.AppendFormat("Rule : {0} <br/>", r.ToHtmlLogString());
            }

            return sb.ToString();
        }

        public string ToLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Identifier : {0} ", Identifier.ToString()).AppendLine();
            sb.AppendFormat("FetchedRulesetLevel : {0} ", FetchedRulesetLevel.ToString()).AppendLine();

            foreach (IRule r in this)
            {
                sb.AppendFormat("Rule : {0} ", r.ToHtmlLogString()).AppendLine();
            }

            return sb.ToString();
        }

        #endregion
    }
}
