/*
 * Returns one page of payment audits keyed by audit id, with TotalCount reported separately from
 * the items on this page.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class PaymentAuditSearchResult
    {
        [DataMember]
        public int TotalCount { get; set; }

        /// <summary>
        /// Keyed by Guid, so an audit appears at most once per page.
        /// </summary>
        [DataMember]
        public Dictionary<Guid, PaymentAudit> Items { get; set; }
    }
}
