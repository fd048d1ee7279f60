using System;

namespace NorbeVex.ServiceContracts.LicenseManagement
{
	/// <summary>
	/// Specifies the constants used for Billing and Licensing. 
	/// </summary>
	public class LicenseConstant
	{
		/// <summary>
		/// This constant is used to retrict usage.
		/// </summary>
		public const string OverUsageAllowed = "OverUsageAllowed";
		/// <summary>
		/// specifies that the total usage is within the limit.
		/// </summary>
		public const string WithinLimit = "WithinLimit";
		/// <summary>
		/// Specifies that the total usage is outside the range.
		/// </summary>
		public const string CrossedLimit = "CrossedLimit";
	}

	/// <summary>
    /// Summary description for UsageType
    /// </summary>
    public class UsageTypeConstants
    {
        /// <summary>
        /// constant used to specify the usage type.
        /// </summary>
        public const string BlockUsage = "BLOCKUSAGE";
		/// <summary>
		/// specifies the billing period blocked type
		/// </summary>
	    [Obsolete("Use BLOCKUSAGE instead")]
	    public const string BillingPeriodBlocked = "BILLINGPERIODBLOCKED";
		/// <summary>
		/// using cumulative as the constant to specify the usage type.
		/// </summary>
		public const string Cumulative = "CUMULATIVE";
    }

    /// <summary>
    /// Based on the package type the constants are defined here.
    /// </summary>
    public class PackageConstant
    {
        /// <summary>
        /// Constat to define unrestrictedpackage id.
        /// </summary>
        public const string UnRestrictedPackage = "a8174fd7-808f-4cb1-a3e4-f3013684deee";
    }
}
