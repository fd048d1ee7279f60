#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// Metadata of a pickup list field of a data view.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PickupListMetaData : DataViewFieldMetaData
    {
        /// <summary>
        /// Gets or sets a value indicating whether more than one value can be picked.
        /// </summary>
        [DataMember]
        public bool IsMultiLine { get; set; }
    }
}
