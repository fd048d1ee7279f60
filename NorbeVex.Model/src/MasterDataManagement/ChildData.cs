#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.MasterDataManagement
{
    /// <summary>
    /// The id and value pairs of a child column of master data.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ChildData
    {
        /// <summary>
        /// Gets or sets the child type.
        /// </summary>
        [DataMember]
        public ChildType ChildType { get; set; }

        /// <summary>
        /// Gets or sets the values, keyed by id.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> IdValueCollection { get; set; }
    }
}
