/*
 * Plain data shapes for a license package and the price plans listed under it; they hold values
 * only and carry no behaviour.
 */
using System;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// A license package with the price plans sold for it.
    /// </summary>
    public class PackageDTO
    {
        public Guid package_id { get; set; }
        public Nullable<Guid> tenant_id { get; set; }
        public string package_name { get; set; }
        public string package_description { get; set; }
        public bool is_evaluation { get; set; }
        public int expiry_days { get; set; }
        /// <summary>
        /// An array with no initializer, so it is null until set and may also be empty.
        /// </summary>
        public PricePlanDTO[] plans { get; set; }
    }

    public class PricePlanDTO
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public double price { get; set; }
        public BillingFrequency bill_frequency { get; set; }
    }
}
