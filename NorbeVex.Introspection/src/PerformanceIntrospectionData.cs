using System;
using System.Runtime.Serialization;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Encapsulates Recorded Performance Interceptions for later reference.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PerformanceIntrospectionData
    {
        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        /// <value>Id.</value>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Source code info.
        /// </summary>
        [DataMember]
        public SourceInfo SourceInfo { get; set; }

        /// <summary>
        /// Time taken for method or action execution.
        /// </summary>
        [DataMember]
        public double Duration { get; set; }

        /// <summary>
        /// Exception thrown by the measured call; null on success.
        /// </summary>
        [DataMember]
        public Exception Exception { get; set; }

        /// <summary>
        /// Entire operation status (e.g. success / failure).
        /// </summary>
        [DataMember]
        public bool Status { get; set; }
    }
}
