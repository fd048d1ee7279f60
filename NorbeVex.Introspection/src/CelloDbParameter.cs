/*
 * Holds one database command parameter's name, value, direction, database type and size as a
 * serializable data contract, so that a captured call can carry its parameters with the query.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Cello Database Parameter class
    /// </summary>
    [Serializable]
    [DataContract]
    public class CelloDbParameter
    {
        /// <summary>
        /// Parameter name
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Set from the command parameter's Value when the call is intercepted.
        /// </summary>
        [DataMember]
        public object Value { get; set; }

        [DataMember]
        public ParameterDirection Direction { get; set; }

        [DataMember]
        public DbType DbType { get; set; }

        [DataMember]
        public int Size { get; set; }
    }
}
