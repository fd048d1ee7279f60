/*
 * Base classes for rule values. RuleValueBase supplies defaults: an action template that assigns
 * the placeholder "@va" to a variable, and ReplaceValue, which fills "@va" with ToRuleString.
 * RuleValueWithReferenceBase adds a Checksum whose value serves as the reference code, with "@rc"
 * and "@orc" placeholders for the current and previous codes. TrackedRuleValueBase copies the
 * current checksum value into OldChecksum before regenerating it.
 */
using System;
using System.Linq;
using NorbeVex.Rules.Utils;
using System.Text;

namespace NorbeVex.Rules.Core
{
    public class RuleValueBase : IRuleValue, IFact
    {
        public override string ToString()
        {
            return base.ToString();
        }

        #region IRuleValue Members

        public virtual string ToRuleString()
        {
            return ToString();
        }

        public virtual bool FromString(string str)
        {
            // Subclasses that accept text override this; the base rejects every string.
            return false;
        }

        public virtual string ReplaceValue(string str, WorkingMemory wm)
        {
            // For example, template "x == @va" with a ToRuleString of "5" gives "x == 5"; every
            // occurrence of the placeholder is replaced.
            return str.Replace("@va", ToRuleString());
        }

        public virtual string GetActionString(string variableName)
        {
            // Gives "name = @va", leaving the placeholder for ReplaceValue to fill.
            return string.Format("{0} = {1}", variableName, "@va");
        }

        public virtual string GetValueDumpActionString(string variableName)
        {
            return GetActionString(variableName);
        }

        public virtual object GetValueInfo(string infoCode)
        {
            return null;
        }

        public virtual object GetValueInfo(string infoCode, WorkingMemory wm)
        {
            return null;
        }

        public virtual bool hasValidValue()
        {
            return true;
        }
        #endregion
    }

    public class RuleValueWithReferenceBase : RuleValueBase, IRuleValueWithReference
    {
        public Checksum Checksum;
        public Checksum OldChecksum;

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
                // This stays an empty string until RegenerateChecksum has created an OldChecksum.
                return (OldChecksum != null) ? OldChecksum.Value : "";
            }
        }

        public RuleValueWithReferenceBase()
        {
            Checksum = new Checksum();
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
            StringBuilder sb = new StringBuilder();
            // For variableName "Limit" the result is dlist["Limit"] = @va;dlist["LimitRef"] =
            // "@rc";dlist["LimitOldRef"] = "@orc";. The placeholders are filled later by
            // ReplaceValue, ReplaceReferenceCode and ReplaceOldReferenceCode.
            sb.Append("dlist[\"" + variableName + "\"] = @va;");
            sb.Append("dlist[\"" + variableName + "Ref\"] = \"@rc\";");
            sb.Append("dlist[\"" + variableName + "OldRef\"] = \"@orc\";");
            return sb.ToString();
        }
    }

    public class TrackedRuleValueBase : RuleValueWithReferenceBase, ITrackedRuleValue
    {
        #region ITrackedRuleValue Members

        public void RegenerateChecksum()
        {
            // A separate Checksum object is made because the current one is regenerated in place
            // on the next lines; afterwards OldReferenceCode returns the previous ReferenceCode.
            this.OldChecksum = new Checksum();
            this.OldChecksum.Value = Checksum.Value;
            this.Checksum.Regenerate();
        }
        #endregion
    }
}
