using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using NorbeVex.Model;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Library;

namespace NorbeVex.ReportBuilder.Model
{
    /// <summary>
    /// Report Object Class
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReportObject 
    {
        /// <summary>
        /// Gets or sets Object Name
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Report Object Id
        /// </summary>
        [DataMember]
        public string ReportObjectId { get; set; }

        /// <summary>
        /// Gets or sets Data source id
        /// </summary>
        [DataMember]
        public string SourceId { get; set; }

        /// <summary>
        /// Gets or sets Rows per page
        /// </summary>
        [DataMember]
        [DefaultValue(-1)]
        public int RowsPerPage { get; set; }

        /// <summary>
        /// Gets or sets object columns
        /// </summary>
        [DataMember]
        public Dictionary<string, TableResultColumns> ReportColumns { get; set; }

        /// <summary>
        /// Gets or sets Tenant Id
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets Report Id
        /// </summary>
        [DataMember]
        public string ReportId { get; set; }

        /// <summary>
        /// Gets or sets Type Id
        /// </summary>
        [DataMember]
        public string TypeId { get; set; }

        /// <summary>
        /// Gets or sets Object Source
        /// </summary>
        [DataMember]
        public IObjectSource SourceObject { get; set; }

        /// <summary>
        /// Gets or sets Report Object type
        /// </summary>
        [DataMember]
        public ReportObjectType ObjectType { get; set; }

        /// <summary>
        /// Gets or sets Order
        /// </summary>
        [DataMember]
        public int Ordinal { get; set; }

        /// <summary>
        /// Gets or sets Updated By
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
        /// Gets or sets Created on
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets Created by
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Report Object Initializer
        /// </summary>
        public ReportObject()
        {
            // Defaults so that member access on a new instance does not throw. DataContract
            // deserialization skips the constructor, so received instances may hold null here.
            ObjectType = new ReportObjectType();
            // Starts empty for the same reason; the keys are column identifiers chosen by the
            // caller.
            ReportColumns = new Dictionary<string, TableResultColumns>();
        }
    }
}
