/*
 * Gives rule values a checksum-based reference code and a previous one. It builds action text that
 * writes the value and both codes into dlist entries through the @va, @rc and @orc placeholders,
 * which the Replace methods fill in.
 */
using System;
using System.Linq;
using System.Text;

using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Base class for RuleValueWithReference
    /// </summary>
    public class RuleValueWithReferenceBase : RuleValueBase, IRuleValueWithReference
    {
        public Checksum Checksum = null;
        public Checksum OldChecksum = null;

        public RuleValueWithReferenceBase()
        {
            // Only the current checksum is created here, so OldReferenceCode reads as an empty
            // string until RegenerateChecksum runs.
            Checksum = new Checksum();
        }

        public string ReferenceCode
        {
            get
            {
                return Checksum.Value;
            }
        }

        public string OldReferenceCode
        {
            get
            {
                if (OldChecksum != null)
                {
                    return OldChecksum.Value;
                }

                return "";
            }
        }

        public string ReplaceReferenceCode(string str)
        {
            return str.Replace("@rc", ReferenceCode);
        }

        public string ReplaceOldReferenceCode(string str)
        {
            return str.Replace("@orc", OldReferenceCode);
        }

        public override string GetActionString(string variableName)
        {
            StringBuilder rulestring = new StringBuilder();
            rulestring.Append("dlist[\"" + variableName + "\"] = @va;");
            // For variable Age this yields dlist["Age"] = @va;dlist["AgeRef"] =
            // "@rc";dlist["AgeOldRef"] = "@orc"; with both codes quoted as strings.
            rulestring.Append("dlist[\"" + variableName + "Ref\"] = \"@rc\";");
            rulestring.Append("dlist[\"" + variableName + "OldRef\"] = \"@orc\";");
            return rulestring.ToString();
        }
    }

    /// <summary>
    /// TrackedRuleValueBase = RuleValueWithReferenceBase + Checksum
    /// </summary>
    public class TrackedRuleValueBase : RuleValueWithReferenceBase, ITrackedRuleValue
    {
        public void RegenerateChecksum()
        {
            // take a backup
            OldChecksum = new Checksum();
            // A separate Checksum object copies the value, so the in-place Regenerate below does
            // not also change the saved old code.
            OldChecksum.Value = Checksum.Value;

            Checksum.Regenerate();
        }
    };
}
