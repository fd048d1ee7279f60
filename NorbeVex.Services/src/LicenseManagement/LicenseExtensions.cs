/*
 * Compares two tenant licenses on package, price plan, trial end and validity start and end.
 * Package ids match case-insensitively, and other license fields such as usage or module details
 * are not compared.
 */
using NorbeVex.Model.LicenseManagement;
using System;

namespace NorbeVex.Services.LicenseManagement
{
    internal static class LicenseExtensions
    {
        internal static bool IsEqual(this TenantLicense baseLicense, TenantLicense newLicense)
        {
            return baseLicense.PackageId.Equals(newLicense.PackageId, StringComparison.OrdinalIgnoreCase)
                && baseLicense.PricePlanId.Equals(newLicense.PricePlanId)
                && baseLicense.TrialEndDate == newLicense.TrialEndDate
                && baseLicense.ValidityEnd == newLicense.ValidityEnd
                && baseLicense.ValidityStart == newLicense.ValidityStart;
        }
    }
}
