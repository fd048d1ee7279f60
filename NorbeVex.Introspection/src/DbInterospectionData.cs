using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Structure to encapsulate database interception data
    /// </summary>
    [Serializable]
    [DataContract]
    public class DbInterospectionData
    {
        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        /// <value>Id.</value>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Used for grouping.
        /// </summary>
        [DataMember]
        public string Module { get; set; }

        /// <summary>
        /// Gets or sets SourceInfo.
        /// </summary>
        /// <value>SourceInfo.</value>
        [DataMember]
        public SourceInfo SourceInfo { get; set; }

        /// <summary>
        /// Gets or sets ConnectionString.
        /// </summary>
        /// <value>ConnectionString.</value>
        [DataMember]
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets Query.
        /// </summary>
        /// <value>Query.</value>
        [DataMember]
        public string Query { get; set; }

        /// <summary>
        /// Gets or sets Parameters.
        /// </summary>
        /// <value>Parameters.</value>
        [DataMember]
        public ICollection<CelloDbParameter> Parameters { get; set; }

        /// <summary>
        /// Gets or sets Duration.
        /// </summary>
        /// <value>Duration.</value>
        [DataMember]
        public double Duration { get; set; }

        /// <summary>
        /// Gets or sets Exception.
        /// </summary>
        /// <value>Exception.</value>
        [DataMember]
        public System.Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        /// <value><c>true</c> if status; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool Status { get; set; }
    }
}
