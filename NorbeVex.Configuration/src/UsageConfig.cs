using System;
using System.Collections.Generic;
using System.Globalization;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Library;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// UsageConfig
    /// </summary>
    public class UsageConfig
    {
        /// <summary>
        /// ModuleCode
        /// </summary>
        private string ModuleCode;

        /// <summary>
        /// CurrentUsageId
        /// </summary>
        private string CurrentUsageId
        {
            get;
            set;
        }
        
        /// <summary>
        /// Usages
        /// </summary>
        internal Dictionary<string, Usage> Usages = new Dictionary<string, Usage>();

        /// <summary>
        /// UsageConfig
        /// </summary>
        /// <param name="moduleCode">The module code.</param>
        public UsageConfig(string moduleCode)
        {
            // The module code is stamped on every usage this builder creates, and it appears in
            // the duplicate-usage error message.
            ModuleCode = moduleCode;
        }

        /// <summary>
        /// To Add usage
        /// </summary>
        /// <param name="usageCode">The usage code.</param>
        /// <returns>
        /// Usage Configuration
        /// </returns>
        public UsageConfig Add(string usageCode)
        {
            // A null or empty code is rejected before the dictionary is touched, so no usage can
            // be keyed by an empty string.
            Guard.NullOrEmpty("usageCode", usageCode, false);

            // Usage codes must be unique within one module. Adding the same code twice throws
            // instead of overwriting the existing entry.
            if (Usages.ContainsKey(usageCode))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Usage [{0}] already added to the {1} module!", usageCode, ModuleCode));
            }

            // The With* methods below act on this usage, so they only make sense after Add has
            // been called. Each new Add redirects them to the newest usage.
            CurrentUsageId = usageCode;

            // Defaults: the name starts equal to the code, both capacities are 0, the type is
            // BLOCKUSAGE, invoicing and over-usage are off, and the threshold is 10. The With*
            // calls can override some of these.
            Usages.Add(usageCode, new Usage
            {
                UsageCode = usageCode,
                UsageName = usageCode,
                MaximumCapacityUsage = 0,
                MinimumCapacityUsage = 0,
                UsageTypeCode = "BLOCKUSAGE",
                AllowOverUsage = false,
                CanGenerateInvoice = false,
                UsageModuleCode = ModuleCode,
                CreatedBy = "Admin",
                CreatedOn = DateTime.Now,
                Threshold = 10,
                Status = true
            });
            
            return this;
        }

        /// <summary>
        /// To set Usage Name
        /// </summary>
        /// <param name="usageName">The usage name.</param>
        /// <returns></returns>
        public UsageConfig WithName(string usageName)
        {
            // A null or empty name leaves the current one in place. Calling this before any Add
            // does nothing.
            if (!String.IsNullOrEmpty(CurrentUsageId) && !String.IsNullOrEmpty(usageName))
            {
                Usages[CurrentUsageId].UsageName = usageName;
            }

            return this;
        }

        /// <summary>
        /// To set the usage Type code
        /// </summary>
        /// <param name="usageType">Usage type.</param>
        /// <returns></returns>
        public UsageConfig WithTypeCode(string usageType)
        {
            // A null or empty type code keeps the BLOCKUSAGE default.
            if (!String.IsNullOrEmpty(CurrentUsageId) && !String.IsNullOrEmpty(usageType))
            {
                Usages[CurrentUsageId].UsageTypeCode = usageType;
            }

            return this;
        }

        /// <summary>
        /// To set the usage type name
        /// </summary>
        /// <param name="uageTypeName">The usage type name.</param>
        /// <returns></returns>
        public UsageConfig WithTypeName(string uageTypeName)
        {
            // A null or empty type name leaves UsageTypeName unset.
            if (!String.IsNullOrEmpty(CurrentUsageId) && !String.IsNullOrEmpty(uageTypeName))
            {
                this.Usages[CurrentUsageId].UsageTypeName = uageTypeName;
            }

            return this;
        }

        /// <summary>
        /// Thresholds the specified threshold.
        /// </summary>
        /// <param name="threshold">The threshold.</param>
        /// <returns></returns>
        public UsageConfig WithThreshold(double threshold)
        {
            // Any double is accepted, including 0 and negative values; no range is enforced here.
            if (!String.IsNullOrEmpty(CurrentUsageId))
            {
                this.Usages[CurrentUsageId].Threshold = threshold;
            }

            return this;
        }

        /// <summary>
        /// Withes the generate invoice.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public UsageConfig WithGenerateInvoice(bool enable)
        {
            // Has no effect until Add has selected a current usage.
            if (!String.IsNullOrEmpty(CurrentUsageId))
            {
                this.Usages[CurrentUsageId].CanGenerateInvoice = enable;
            }

            return this;
        }
    }
}
