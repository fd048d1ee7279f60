using System.Runtime.Serialization;
namespace NorbeVex.Introspection
{
    /// <summary>
    /// Introspection Source info
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class SourceInfo
    {
        /// <summary>
        /// Gets or sets TypeName.
        /// </summary>
        /// <value>TypeName.</value>
        [DataMember]
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets MethodName.
        /// </summary>
        /// <value>MethodName.</value>
        [DataMember]
        public string MethodName { get; set; }

        /// <summary>
        /// Gets or sets FileName.
        /// </summary>
        /// <value>FileName.</value>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets LineNo.
        /// </summary>
        /// <value>LineNo.</value>
        [DataMember]
        public int LineNo { get; set; }
    }
}
