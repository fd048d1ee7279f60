using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.Model;

namespace NorbeVex.ReportBuilder.Model
{
    /// <summary>
    /// Report class
    /// </summary>
    /// 
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "Report")]
    [EntityDescriptor(
        SchemaTableName = "Report",
        PrimaryKeyName = "Report_Id",
        SchemaTableConnectionStringName = "ApplicationConnectionString",
        IsExtensible = false,

        Privileges = "AddReport,DeleteReport,EditReport,ViewReport"
        )]

    public class Report : BaseEntity
    {
        /// <summary>
        /// Gets or sets Report Id
        /// </summary>
        [DataMember]
        public string ReportId { get; set; }

        /// <summary>
        /// Gets or sets Report name
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Report description
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets Tenant Id
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets Report objects
        /// </summary>
        [DataMember]
        public Dictionary<string, ReportObject> ReportObjects { get; set; }

        /// <summary>
        /// Gets or sets Created by
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets Created on
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets Updated by
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets Updated on
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets status
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Initializes Report
        /// </summary>
        public Report()
        {
            // Starts as an empty dictionary so callers can add objects without a null check. A
            // setter or deserializer can still assign null, because DataContract deserialization
            // does not run this constructor.
            ReportObjects = new Dictionary<string, ReportObject>();
        }
    }
}
