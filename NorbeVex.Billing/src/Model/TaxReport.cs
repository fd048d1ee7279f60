/*
 * Holds one tenant's taxes for an invoice date, with amounts keyed by tax name string.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class TaxReport
    {
        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public DateTime InvoiceDate { get; set; }

        /// <summary>
        /// Keyed by string, so two taxes with the same name cannot both appear.
        /// </summary>
        [DataMember]
        public Dictionary<string, double> Taxes { get; set; }
    }
}
