/*
 * Describes one named tax under a TaxRate, linked by TaxRateId, with a percentage and an ordering
 * number.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class TenantTaxRate
    {
        [DataMember]
        public Guid TenantTaxRateId { get; set; }

        [DataMember]
        public Guid TaxRateId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public Double Percentage { get; set; }

        /// <summary>
        /// Stored as a short, so values are limited to the range -32768 to 32767.
        /// </summary>
        [DataMember]
        public short TaxOrder { get; set; }
    }
}
