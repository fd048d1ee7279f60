/*
 * Stores rule variables in a list that drops a null item in Add and a null sequence in AddRange,
 * so null results from getVariablesUsed can be added without checks. A sequence's own null items
 * are still kept.
 */
using System.Collections.Generic;
using NorbeVex.Rules.Utils;
using System.Linq;

namespace NorbeVex.Rules.Core
{   
    public class RuleVariableList : List<IRuleVariable>
    {
        public void Add(IRuleVariable item)
        {
            if (item != null)
            {
                base.Add(item);
            }
        }

        public void AddRange(IEnumerable<IRuleVariable> lst)
        {
            if (lst != null)
            {
                base.AddRange(lst);
            }
        }

        /// <summary>
        /// Output is ordered by the order of sources, then by list order. A source named twice adds
        /// its variables twice, and passing no sources gives an empty list.
        /// </summary>
        public RuleVariableList FilterFor(params string[] sources)
        {
            RuleVariableList lstVariables = new RuleVariableList();
            foreach (string source in sources)
            {
                IEnumerable<IRuleVariable> sourceVariables = this.Where(v => v.Source == source);
                lstVariables.AddRange(sourceVariables);
            }
            return lstVariables;
        }

        public string ToXML()
        {
            return XmlRepresentation.ToXML<RuleVariableList>(this);
        }
    }
}
