using System;
using System.Runtime.Serialization;

namespace NorbeVex.DbAnalytics.Model
{
    /// <summary>
    /// One row of usage figures for a single program, server and database. The CSV import fills
    /// every field except Status.
    /// </summary>
    [DataContract]
    public class DatabaseAnalytics
    {
        /// <summary>
        /// Gets or sets ProgramName. 
        /// </summary>        
        [DataMember]
        public string ProgramName { get; set; }

        /// <summary>
        /// Gets or sets ServerName. 
        /// </summary>        
        [DataMember]
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets DbName. 
        /// </summary>        
        [DataMember]
        public string DbName { get; set; }

        /// <summary>
        /// Gets or sets Metrics. 
        /// </summary>        
        [DataMember]
        public AnalyticsMetrics AnalyticsMetrics { get; set; }

        /// <summary>
        /// Gets or sets Status. 
        /// </summary>        
        [DataMember]
        public string Status { get; set; }
    }

    /// <summary>
    /// All figures are doubles, but the CSV import parses columns 3 and 4 as Int32 and columns 5 to
    /// 9 as Int64. AnalyticsDate is never set by the CSV path, so it stays at default(DateTime).
    /// MemoryUsage is multiplied by 8 on export, so 125 is written as 1000.
    /// </summary>
    [DataContract]
    public class AnalyticsMetrics
    {
        /// <summary>
        /// Gets or sets MemoryUsage. 
        /// </summary>        
        [DataMember]
        public double MemoryUsage { get; set; }

        /// <summary>
        /// Gets or sets CpuTime. 
        /// </summary>        
        [DataMember]
        public double CpuTime { get; set; }

        /// <summary>
        /// Gets or sets Reads. 
        /// </summary>        
        [DataMember]
        public double Reads { get; set; }

        /// <summary>
        /// Gets or sets Writes. 
        /// </summary>        
        [DataMember]
        public double Writes { get; set; }

        /// <summary>
        /// Gets or sets LogicalReads. 
        /// </summary>        
        [DataMember]
        public double LogicalReads { get; set; }

        /// <summary>
        /// Gets or sets TotalConnection. 
        /// </summary>        
        [DataMember]
        public double TotalConnection { get; set; }

        /// <summary>
        /// Gets or sets NewConnection. 
        /// </summary>        
        [DataMember]
        public double NewConnection { get; set; }

        /// <summary>
        /// Gets or sets AnalyticsDate. 
        /// </summary>        
        [DataMember]
        public DateTime AnalyticsDate { get; set; }
    }
}
