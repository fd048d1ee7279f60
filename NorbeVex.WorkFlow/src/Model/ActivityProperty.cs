using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Class represents the ActivityProperty
    /// </summary>
    [Serializable]
    [DataContract]
    public class ActivityProperty
    {
        /// <summary>
        /// Gets or sets name of the activity property
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets type of the activity property
        /// </summary>
        [DataMember]
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets value of the activity property
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }
}
