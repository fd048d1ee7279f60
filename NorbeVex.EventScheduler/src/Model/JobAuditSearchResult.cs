using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// One page of job audits by their ids, with the count of all audits the search matches.
    /// </summary>
    [Serializable]
    [DataContract]
    public class JobAuditSearchResult
    {
        [DataMember]
        public int TotalCount { get; set; }
        [DataMember]
        public Dictionary<string, JobAudit> JobAuditsList { get; set; }
    }
}
