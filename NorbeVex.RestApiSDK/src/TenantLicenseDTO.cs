/*
 * Plain data shapes for a tenant's license version, and for feature and usage items that each
 * carry a module code.
 */
using System;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// A tenant's license version: the package and price plan it grants and its validity.
    /// </summary>
    public class TenantLicenseDTO
    {
        public string tenant_license_code { get; set; }
        public Nullable<Guid> tenant_id { get; set; }
        public Guid package_id { get; set; }
        public string package_name { get; set; }
        /// <summary>
        /// Nullable, so a license may name a package without a price plan.
        /// </summary>
        public Nullable<Guid> price_plan_id { get; set; }
        /// <summary>
        /// Nullable, so the user count can be unset rather than zero.
        /// </summary>
        public Nullable<int> number_of_users { get; set; }
        public DateTime validity_start { get; set; }
        /// <summary>
        /// validity_start always holds a value, while validity_end and trial_end_date may be left
        /// null.
        /// </summary>
        public Nullable<DateTime> validity_end { get; set; }
        public Nullable<DateTime> trial_end_date { get; set; }
    }

    public class FeatureDTO
    {
        public string feature_code { get; set; }
        public string feature_name { get; set; }
        public string module_code { get; set; }
    }

    public class UsageDTO
    {
        public string usage_code { get; set; }
        public string usage_name { get; set; }
        public string module_code { get; set; }
        public string usage_type_code { get; set; }
        public string usage_type_name { get; set; }
        public double threshold { get; set; }
        public bool can_generate_invoice { get; set; }
    }
}
