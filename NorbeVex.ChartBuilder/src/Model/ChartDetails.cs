/*
 * Data contract for a whole chart: identity, tenant, source, name, type, series, audit fields, an
 * options string, and dictionaries that link the chart to its axis settings and property values.
 * The EntityDescriptor attribute names the ChartDetails table, the ChartDetails_ChartId primary
 * key, a connection string name and four privilege names for the entity layer that reads it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model;
using NorbeVex.Library;

namespace NorbeVex.ChartBuilder.Model
{
    /// <summary>
    /// Chart details
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name="Chart")]
    [EntityDescriptor(SchemaTableName = "ChartDetails", PrimaryKeyName = "ChartDetails_ChartId", SchemaTableConnectionStringName = "ApplicationConnectionString", IsExtensible = false, Privileges = "AddChart,DeleteChart,EditChart,ViewChart")]
    public class ChartDetails
    {
        [DataMember]
        public string ChartId { get; set; }

        [DataMember]
        public string SeriesName { get; set; }
        
        [DataMember]
        public string ChartSourceId { get; set; }
        
        [DataMember]
        public string TenantId { get; set; }
        
        [DataMember]
        public string ChartName { get; set; }
                
        [DataMember]
        public string ChartType { get; set; }

        [DataMember]
        public string AddedBy { get; set; }
        
        [DataMember]
        public DateTime AddedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public DateTime UpdatedOn { get; set; }

        [DataMember]
        public bool Status { get; set; }
                            
        /// <summary>
        /// Maps each string key to one axis. Dictionary.Add throws on a duplicate key, while the
        /// indexer silently overwrites the earlier entry.
        /// </summary>
        [DataMember]
        public Dictionary<string, ChartAxisFields> ChartsAxisFields { get; set; }

        [DataMember]
        public Dictionary<string, ChartPropertyValues> ChartsProperties { get; set; }

        /// <summary>
        /// This is a two-level map: the outer string key picks a group, and the inner string key
        /// picks one ChartPropertyValues within that group.
        /// </summary>
        [DataMember]
        public Dictionary<string, Dictionary<string, ChartPropertyValues>> OtherProperties { get; set; }

        [DataMember]
        public string ChartOptions { get; set; }

        /// <summary>
        /// The constructor creates all three dictionaries so that new charts can be filled at once.
        /// DataContractSerializer does not run constructors, though, so a dictionary absent from
        /// the payload stays null after deserialization.
        /// </summary>
        public ChartDetails()
        {
            this.ChartsAxisFields = new Dictionary<string, ChartAxisFields>();
            this.ChartsProperties = new Dictionary<string, ChartPropertyValues>();
            this.OtherProperties = new Dictionary<string, Dictionary<string, ChartPropertyValues>>();
        }
    }
}
