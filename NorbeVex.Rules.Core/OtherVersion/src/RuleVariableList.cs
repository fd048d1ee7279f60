/*
 * A list of rule variables that drops null items on Add and AddRange and can pick out variables by
 * their Source.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Core
{
	public class RuleVariableList : List<IRuleVariable>
	{
	    /// <summary>
	    /// This hides List.Add rather than overriding it, so a null is dropped only when Add is
	    /// called through a RuleVariableList reference.
	    /// </summary>
	    public void Add(IRuleVariable item)
        {
            if (item != null)
                base.Add(item);
        }

        public new void AddRange(IEnumerable<IRuleVariable> lst)
        {
            if (lst!=null)
                base.AddRange(lst);
        }

	    public RuleVariableList FilterFor(params string[] sources)
        {
            var r = new RuleVariableList();
            // Results are grouped in the order the sources are given, each group keeping list
            // order, and a source named twice contributes its variables twice.
            foreach (var s in sources)
            {
                var rvl = this.Where(v => v.Source == s);
                r.AddRange(rvl);
            }
            return r;
        }
	}
}
