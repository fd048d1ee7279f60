#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.MasterDataManagement
{
    /// <summary>
    /// The child data of the columns of a master data.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ChildRelationData
    {
        /// <summary>
        /// Gets or sets the name of the master data.
        /// </summary>
        [DataMember]
        public string MasterDataName { get; set; }

        /// <summary>
        /// Gets or sets the child data, keyed by column name.
        /// </summary>
        [DataMember]
        public Dictionary<string, ChildData> ChildData { get; set; }
    }
}
