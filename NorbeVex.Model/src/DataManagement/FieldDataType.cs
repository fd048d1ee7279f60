#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// A data type that an extended field can take.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FieldDataType
    {
        /// <summary>
        /// Gets or sets the type identifier.
        /// </summary>
        [DataMember]
        public string TypeIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the type name.
        /// </summary>
        [DataMember]
        public string TypeName { get; set; }
    }
}
