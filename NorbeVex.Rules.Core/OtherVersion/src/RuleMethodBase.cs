#region Using directives

using System.Collections.Generic;
using NorbeVex.Rules.Utils;
using System.Xml.Serialization;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Rule method base class
    /// </summary>
    public abstract class RuleMethodBase : IRuleMethod
    {
        /// <summary>
        /// Protected constructor
        /// </summary>
        protected RuleMethodBase()
        {
        }
    }

    /// <summary>
    /// List of rule methods
    /// </summary>
    public class RuleMethodList : List<IRuleMethod>
    {
    }
}
