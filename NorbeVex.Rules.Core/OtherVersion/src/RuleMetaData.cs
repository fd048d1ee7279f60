#region Using directives

using System.Collections.Generic;
using System.Linq;
using NorbeVex.Rules.Utils;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Rule Meta Data holder class
    /// </summary>
    public class RuleMetaData
    {
        /// <summary>
        /// Variable metadata collection
        /// </summary>
        public List<VariableMetaDataEntry> VariablesUsed = new List<VariableMetaDataEntry>();

        /// <summary>
        /// Adds a collection of variables
        /// </summary>
        /// <param name="lst">Variables collection</param>
        public virtual void AddVariableList(RuleVariableList lst)
        {
            foreach (IRuleVariable v in lst)
                AddVariable(v);
        }

        /// <summary>
        /// Adds a specified rule variable as a metadata object
        /// </summary>
        /// <param name="v">Variable to be added</param>
        public virtual void AddVariable(IRuleVariable v)
        {
            // Entries are unique by name, checked with IsEqualTo. A later variable with the same
            // name but a different source is ignored, so the first one added wins.
            VariableMetaDataEntry entry = VariablesUsed.FirstOrDefault(item => item.Name.IsEqualTo(v.Name));
            if (entry == null)
            {
                VariablesUsed.Add(new VariableMetaDataEntry { Name = v.Name, Source = v.Source, isLinked = v.RequiresDynamicUpdation });
            }
        }

        /// <summary>
        /// Checks whether current rule contains variables from specified source
        /// </summary>
        /// <param name="source">Variable source name</param>
        /// <returns>Returns true when metadata has variables from the specified source</returns>
        public bool HasVariablesFrom(string source)
        {
            // Matches the source with ordinal ==, unlike the name lookup above.
            VariableMetaDataEntry entry = VariablesUsed.FirstOrDefault(item => item.Source == source);
            if (entry != null)
                return true;
            return false;
        }

        /// <summary>
        /// Checks whether current rule contains referred rule for the specified rule refercode
        /// </summary>
        /// <param name="referenceCode">Referred rule referecode</param>
        /// <returns>Returns true when meta data has referred rule from the specified rule referecode</returns>
        public virtual bool HasReferredRule(string referenceCode)
        {
            // The base metadata tracks no referred rules; derived metadata may override this.
            return false;
        }

        /// <summary>
        /// Clears the metadata variables
        /// </summary>
        public virtual void ClearContentMetadata()
        {
            VariablesUsed.Clear();
        }
    }

    /// <summary>
    /// Decision Table Meta Data holder class
    /// </summary>
    public class DecisionTableMetaData : RuleMetaData
    {
    }

    /// <summary>
    /// Variable meta data holder
    /// </summary>
    public class VariableMetaDataEntry : IMetaDataEntry
    {
        /// <summary>
        /// Variable Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Variable source
        /// </summary>
        public string Source;

        /// <summary>
        /// Specifies whether rule is concurrent or not
        /// </summary>
        public bool isLinked = false;
    }
}
