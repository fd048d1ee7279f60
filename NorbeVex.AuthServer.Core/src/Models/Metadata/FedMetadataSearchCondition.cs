/*
 * Holds the filter fields for a federation metadata lookup, plus a conjunction that says how the
 * set fields are combined.
 */
using System;

namespace NorbeVex.AuthServer.Core.Models.Metadata
{
    [Serializable]
    public class FedMetadataSearchCondition
    {
        public FedMetadataSearchCondition()
        {
            // A new condition starts with And and keeps it until a caller sets another
            // conjunction.
            Conjunction = SearchConditionConjunctions.And;
        }

        public string TenantId { get; set; }

        public string ClientId { get; set; }

        public string CompanyCode { get; set; }

        public string Id { get; set; }

        public string Issuer { get; set; }

        /// <summary>
        /// Gets or sets the search conjunction.
        /// </summary>
        /// <value>
        /// The search conjunction.
        /// </value>
        public SearchConditionConjunctions Conjunction { get; set; }
    }
}
