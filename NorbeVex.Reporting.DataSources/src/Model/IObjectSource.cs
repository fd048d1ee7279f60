using System;

namespace NorbeVex.Reporting.DataSources.Model
{
    /// <summary>
    /// Represents all objects which can be retrieved from a datasource
    /// </summary>
    public interface IObjectSource
    {
        /// <summary>
        /// Dictionaries of sources in these contracts are keyed by this Id.
        /// </summary>
        string Id { get; set; }
        string Name { get;set;}
        string TenantId { get; set; }
        string UpdatedBy { get; set; }
        DateTime UpdatedOn { get; set; }
        /// <summary>
        /// A soft-deleted source is marked through this flag instead of being removed.
        /// </summary>
        bool Status { get; set; }
        DateTime CreatedOn { get; set; }
        string CreatedBy { get; set; }
    }
}
