/*
 * Describes a rule variable together with the activity it was loaded from and its variable type,
 * with a field-by-field identity test and a multi-line text form for logs.
 */
using System;
using System.Text;
using System.CodeDom.Compiler;
using System.CodeDom;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;
namespace NorbeVex.Rules.Execution
{
    public class RuleVariableInfo : IIdentifier<RuleVariableInfo>
    {
        public IRuleVariable Variable;
        public IRuleActivity LoadedFromActivity;
        public VariableType Type;

        #region IIdentifier Members

        /// <summary>
        /// Identical only when variable name, activity name, variable source and type all match;
        /// the first difference returns false. Variable and LoadedFromActivity must be non-null on
        /// both sides.
        /// </summary>
        public bool IsIdentical(RuleVariableInfo obj)
        {
            if (this.Variable.Name.IsNotEqualTo(obj.Variable.Name))
                return false;

            if (this.LoadedFromActivity.Name.IsNotEqualTo(obj.LoadedFromActivity.Name))
                return false;

            if (this.Variable.Source.IsNotEqualTo(obj.Variable.Source))
                return false;

            if (this.Type != obj.Type)
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Prints name, type and activity but not the variable source that IsIdentical compares, so
        /// two non-identical infos can print the same.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("RuleVariableInfo [");
            sb.AppendFormat("Name = {0}", Variable.Name).AppendLine();
            sb.AppendFormat("VariableType = {0}", Type).AppendLine();
            sb.AppendFormat("LoadedFromActivity = {0}", LoadedFromActivity.Name).AppendLine();
            sb.Append(" ]");
            return sb.ToString();
        }

    }
}
