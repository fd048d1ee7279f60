using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Each request from a user is recorded with the data found in ths structure
    /// </summary>
    [Serializable]
    [DataContract]
    public class IntrospectionData
    {
        /// <summary>
        /// Gets or sets RequestId.
        /// </summary>
        /// <value>RequestId.</value>
        [DataMember]
        public string RequestId { get; set; }

        /// <summary>
        /// Gets or sets RequestURL.
        /// </summary>
        /// <value>RequestURL.</value>
        [DataMember]
        public string RequestURL { get; set; }

        /// <summary>
        /// Gets or sets RequestType.
        /// </summary>
        /// <value>RequestType.</value>
        [DataMember]
        public string RequestType { get; set; }

        /// <summary>
        /// Gets or sets IPAddress.
        /// </summary>
        /// <value>IPAddress.</value>
        [DataMember]
        public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets Timestamp.
        /// </summary>
        /// <value>Timestamp.</value>
        [DataMember]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// List of Database Interceptions.
        /// </summary>
        [DataMember]
        public ICollection<DbInterospectionData> Database { get; set; }

        /// <summary>
        /// List of Security Interceptions.
        /// </summary>
        [DataMember]
        public ICollection<SecurityIntrospectionData> Security { get; set; }

        /// <summary>
        /// List of Performance Interceptions.
        /// </summary>
        [DataMember]
        public ICollection<PerformanceIntrospectionData> Performance { get; set; }

        /// <summary>
        /// List of WCF Interceptions.
        /// </summary>
        [DataMember]
        public ICollection<WCFIntrospectionData> WCF { get; set; }

        /// <summary>
        /// Gets or sets HttpMethod.
        /// </summary>
        /// <value>HttpMethod.</value>
        [DataMember]
        public string HttpMethod { get; set; }
    }
}
