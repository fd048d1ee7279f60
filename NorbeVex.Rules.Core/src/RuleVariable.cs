using System.Security;
	
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;
using System.Data;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Variable holding a list of expression keys
    /// </summary>
    public class ExpressionVariable : Variable
    {
        /// <summary>
        /// Keys of the expressions this variable refers to.
        /// </summary>
        public ExpressionList Keys;        
    }

    /// <summary>
    /// Base class for rule variables, identified by their name
    /// </summary>
    public abstract class RuleVariableBase : IRuleVariable, IFact
    {
        /// <summary>
        /// Backing field for VariableName and the explicit IRuleVariable.Name, so all three read
        /// and write one value.
        /// </summary>
        public string Name;

        public bool RequiresDynamicUpdation;
        /// <summary>
        /// Source can be 'service endpoint' whose result set will be passed into the Rule.
        /// </summary>
        public string Source;

        /// <summary>
        /// Routed through VariableName, so interface callers and direct callers always see the same
        /// name.
        /// </summary>
        string IRuleVariable.Name
        {
            get
            {
                return VariableName;
            }
            set
            {
                VariableName = value;
            }
        }

        string IRuleVariable.Source
        {
            get { return Source; }
            set { Source = value; }
        }

        bool IRuleVariable.RequiresDynamicUpdation
        {
            get { return RequiresDynamicUpdation; }
            set { RequiresDynamicUpdation = value; }
        }

        public string VariableName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        /// <summary>
        /// The rule-string form of a variable is just its name, so it can be placed straight into
        /// condition text.
        /// </summary>
        public string ToRuleString()
        {
            return ToString();
        }

        public override string ToString()
        {
            return VariableName;
        }
    }
}
