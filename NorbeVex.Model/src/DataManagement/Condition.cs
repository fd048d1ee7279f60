#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// A condition that joins a left and a right operand with an operator.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Condition : ICondition
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the left hand side operand.
        /// </summary>
        [DataMember]
        public ICondition LHSOperand { get; set; }

        /// <summary>
        /// Gets or sets the right hand side operand.
        /// </summary>
        [DataMember]
        public ICondition RHSOperand { get; set; }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        [DataMember]
        public ExtendedFieldsOperators? Operator { get; set; }
    }
}
