#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// Metadata of a cascade pickup list field, whose values depend on a control field.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CascadePickupListMetaData : PickupListMetaData
    {
        /// <summary>
        /// Gets or sets the id of the field whose value drives this list.
        /// </summary>
        [DataMember]
        public string ControlFieldId { get; set; }
    }
}
