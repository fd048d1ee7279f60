#region

using System.Collections.Generic;
using System.Linq;
using NorbeVex.Rules.Utils;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// An object that holds the meta information about a rule
    /// </summary>
    public class RuleMetaData
    {
        /// <summary>
        /// Holds one entry per variable name; duplicates are ignored in AddVariable.
        /// </summary>
        public List<VariableMetaDataEntry> VariablesUsed = new List<VariableMetaDataEntry>();

        public virtual void AddVariableList(RuleVariableList lst)
        {
            foreach (IRuleVariable var in lst)
            {
                AddVariable(var);
            }
        }
        public virtual void AddVariable(IRuleVariable v)
        {
            // Check if the variable is present already, just ignore if it is. Else add.
            if (VariablesUsed.FirstOrDefault(item => item.Name.IsEqualTo(v.Name)) == null)
            {
                VariablesUsed.Add(new VariableMetaDataEntry { Name = v.Name, Source = v.Source, isLinked = v.RequiresDynamicUpdation });
            }
        }
        public bool HasVariablesFrom(string source)
        {
            // Source is compared with ==, which is exact and case-sensitive, unlike the IsEqualTo
            // used for names.
            return VariablesUsed.FirstOrDefault(item => item.Source == source) != null;
        }
        /// <summary>
        /// The base metadata records no rule references, so this always returns false.
        /// </summary>
        public virtual bool HasReferredRule(string referenceCode)
        {
            return false;
        }

        public virtual void ClearContentMetadata()
        {
            VariablesUsed.Clear();
        }

    }
    /// <summary>
    /// An object to represent the meta information regarding a variable
    /// </summary>
    public class VariableMetaDataEntry:IMetaDataEntry
    {
        public bool isLinked;
        public string Name;
        public string Source;
    }
}
