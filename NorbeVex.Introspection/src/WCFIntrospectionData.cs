using System;
using System.Runtime.Serialization;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Encapsulates Recorded WCF Interceptions for later reference.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WCFIntrospectionData
    {
        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        /// <value>Id.</value>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// RequestId.
        /// </summary>
        [DataMember]
        public string RequestId { get; set; }

        /// <summary>
        /// Operation.
        /// </summary>
        [DataMember]
        public string Operation { get; set; }

        /// <summary>
        /// Duration.
        /// </summary>
        [DataMember]
        public double Duration { get; set; }

        /// <summary>
        /// Exception.
        /// </summary>
        [DataMember]
        public Exception Exception { get; set; }

        /// <summary>
        /// Status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }
    }
}
