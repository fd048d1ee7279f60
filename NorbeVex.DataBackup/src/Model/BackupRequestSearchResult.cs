/*
 * Holds search output: a TotalCount and a string-keyed map of BackupRequest objects, both set
 * independently by the search service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NorbeVex.DataBackup.Model
{
    [DataContract]
    public class BackupRequestSearchResult
    {
        [DataMember]
        public Int32 TotalCount
        {
            get; set;
        }

        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Target = "#Result")]
        public Dictionary<String, BackupRequest> Result
        {
            get; set;
        }
    }
}
