#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// A value operand.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ValueCondition : ICondition
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }
}
