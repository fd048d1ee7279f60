using System;
using System.Runtime.Serialization;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Recorded Security Interception Info
    /// </summary>
    [Serializable]
    [DataContract]
    public class SecurityIntrospectionData
    {
        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        /// <value>Id.</value>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets Resource.
        /// </summary>
        /// <value>Resource.</value>
        [DataMember]
        public string Resource { get; set; }

        /// <summary>
        /// Gets or sets SourceInfo.
        /// </summary>
        /// <value>SourceInfo.</value>
        [DataMember]
        public SourceInfo SourceInfo { get; set; }

        /// <summary>
        /// Gets or sets AuthorizationRule.
        /// </summary>
        /// <value>AuthorizationRule.</value>
        [DataMember]
        public string AuthorizationRule { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Granted.
        /// </summary>
        /// <value><c>true</c> if granted; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool Granted { get; set; }
    }
}
