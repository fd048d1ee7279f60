using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace NorbeVex.DbAnalytics.Model
{
    /// <summary>
    /// Carries the tenant, server and database lists, a date range and one metric comparison for
    /// SearchDatabaseAnalytics. StartDate and EndDate are nullable, so either bound can be left
    /// unset.
    /// </summary>
    public class DbAnalyticsSearchCondition
    {
        /// <summary>
        /// Gets or sets the Tenant Id.
        /// </summary>        
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the server names.
        /// </summary>        
        [DataMember]
        public List<string> ServerNames { get; set; }

        /// <summary>
        /// Gets or sets the database names.
        /// </summary>        
        [DataMember]
        public List<string> DbNames { get; set; }

        /// <summary>
        /// Gets or sets the Filter.
        /// </summary>        
        [DataMember]
        public DbAnalyticsFilter Filter { get; set; }

        /// <summary>
        /// Gets or sets Start Date.
        /// </summary>        
        [DataMember]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets End Date.
        /// </summary>        
        [DataMember]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets or sets the Metrics.
        /// </summary>        
        [DataMember]
        public DbAnalyticsMetrics Metrics { get; set; }

        /// <summary>
        /// Gets or sets the Operands.
        /// </summary>        
        [DataMember]
        public DbAnalyticsOperands SearchOperand { get; set; }

        /// <summary>
        /// Gets or sets the search value.
        /// </summary>        
        [DataMember]
        public string SearchValue { get; set; }
    }
}
