/*
 * Groups the tenant tax rates under one tax rate record, which has an optional owning tenant.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;


namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class TaxRate
    {
        [DataMember]
        public Guid TaxRateId { get; set; }

        /// <summary>
        /// Nullable, matching ITaxServiceDAL.GetTaxRateById and ITaxService.GetTaxRateByTenantId,
        /// which both take a nullable tenant id.
        /// </summary>
        [DataMember]
        public Guid? TenantId { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// No initializer, so this is null until assigned.
        /// </summary>
        [DataMember]
        public ICollection<TenantTaxRate> TenantTaxRates { get; set; }
    }
}
