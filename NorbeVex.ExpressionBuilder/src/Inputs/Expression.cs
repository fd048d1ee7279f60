using System.Collections.Generic;

namespace NorbeVex.ExpressionBuilder.Inputs
{
    /// <summary>
    /// Holds inputs and the operators between them. GetInputValue throws for inputs of this format.
    /// </summary>
    [System.Serializable]
    public class Expression
    {
        public Dictionary<string, IInput> Inputs { get; set; }
        /// <summary>
        /// List of input variables in a expression.
        /// Ex: Input1-Input2+Input3
        /// Here "-" and "+" are stored in Operators List.
        /// </summary>
        public List<string> Operators { get; set; }
    }
}
