using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Billing.Model;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.RestApiSDK;
using ApprovalStatus = NorbeVex.RestApiSDK.ApprovalStatus;

namespace ProjectManagementWeb.WebApp.api
{
    /// <summary>
    /// Maps the business entities the services return to the REST API's DTOs (ToViewModel) and
    /// the DTOs callers send back to entities (ToBusinessEntity).
    /// </summary>
    public static class DtoMappers
    {
        private static Guid? ToGuid(string value)
        {
            Guid id;
            return Guid.TryParse(value, out id) ? id : (Guid?)null;
        }

        public static TenantDTO ToViewModel(this TenantDetails details)
        {
            ApprovalStatus status;
            Enum.TryParse(details.ApprovalStatus, true, out status);
            return new TenantDTO
            {
                tenant_id = ToGuid(details.TenantCode) ?? Guid.Empty,
                tenant_name = details.TenantName,
                friendly_code = details.TenantCodeString,
                description = details.Description,
                website = details.Website,
                login_url = details.URL,
                parent_id = ToGuid(details.ParentTenantId),
                data_partition_id = ToGuid(details.DataPartitionId),
                approval_status = status,
                enable_auto_debit = details.EnableAutoDebit,
                is_self_registered = details.IsSelfRegistered,
                is_product_admin = details.IsProductAdmin,
            };
        }

        public static TenantDTO ToViewModel(this Tenant tenant)
        {
            return tenant.TenantDetails.ToViewModel();
        }

        public static IEnumerable<TenantDTO> ToViewModel(this IEnumerable<Tenant> tenants)
        {
            return tenants.Select(t => t.ToViewModel()).ToList();
        }

        public static Dictionary<string, TenantDTO> ToViewModel(this Dictionary<string, TenantDetails> tenants)
        {
            return tenants.ToDictionary(t => t.Key, t => t.Value.ToViewModel());
        }

        public static TenantLicenseDTO ToViewModel(this TenantLicense license)
        {
            return new TenantLicenseDTO
            {
                tenant_license_code = license.TenantLicenseCode,
                tenant_id = ToGuid(license.TenantId),
                package_id = ToGuid(license.PackageId) ?? Guid.Empty,
                package_name = license.PackageName,
                price_plan_id = ToGuid(license.PricePlanId),
                number_of_users = license.NumberOfUsers,
                validity_start = license.ValidityStart,
                validity_end = license.ValidityEnd,
                trial_end_date = license.TrialEndDate,
            };
        }

        public static IEnumerable<TenantLicenseDTO> ToViewModel(this IEnumerable<TenantLicense> licenses)
        {
            return licenses == null ? null : licenses.Select(l => l.ToViewModel()).ToList();
        }

        /// <summary>
        /// The stored licence with the values the caller sent; its services, modules, features and
        /// usages stay as they were.
        /// </summary>
        public static TenantLicense ToBusinessEntity(this TenantLicenseDTO dto, TenantLicense oldVersion)
        {
            oldVersion.TenantId = dto.tenant_id.HasValue ? dto.tenant_id.ToString() : oldVersion.TenantId;
            oldVersion.PackageId = dto.package_id == Guid.Empty ? oldVersion.PackageId : dto.package_id.ToString();
            oldVersion.PricePlanId = dto.price_plan_id.HasValue ? dto.price_plan_id.ToString() : oldVersion.PricePlanId;
            oldVersion.NumberOfUsers = dto.number_of_users ?? oldVersion.NumberOfUsers;
            oldVersion.ValidityStart = dto.validity_start == default(DateTime) ? oldVersion.ValidityStart : dto.validity_start;
            oldVersion.ValidityEnd = dto.validity_end ?? oldVersion.ValidityEnd;
            oldVersion.TrialEndDate = dto.trial_end_date ?? oldVersion.TrialEndDate;
            return oldVersion;
        }

        public static Dictionary<string, Dictionary<string, FeatureDTO>> ToViewModel(this Dictionary<string, Dictionary<string, Feature>> features)
        {
            return features.ToDictionary(m => m.Key, m => m.Value.ToDictionary(f => f.Key, f => new FeatureDTO
            {
                feature_code = f.Value.FeatureCode,
                feature_name = f.Value.FeatureName,
                module_code = f.Value.FeatureModuleCode,
            }));
        }

        public static Dictionary<string, Dictionary<string, UsageDTO>> ToViewModel(this Dictionary<string, Dictionary<string, Usage>> usages)
        {
            return usages.ToDictionary(m => m.Key, m => m.Value.ToDictionary(u => u.Key, u => new UsageDTO
            {
                usage_code = u.Value.UsageCode,
                usage_name = u.Value.UsageName,
                module_code = u.Value.UsageModuleCode,
                usage_type_code = u.Value.UsageTypeCode,
                usage_type_name = u.Value.UsageTypeName,
                threshold = u.Value.Threshold,
                can_generate_invoice = u.Value.CanGenerateInvoice,
            }));
        }

        public static PackageDTO ToViewModel(this PackageDetails package)
        {
            return new PackageDTO
            {
                package_id = ToGuid(package.PackageId) ?? Guid.Empty,
                tenant_id = ToGuid(package.TenantId),
                package_name = package.PackageName,
                package_description = package.PackageDescription,
                is_evaluation = package.IsEvaluation,
                expiry_days = package.ExpiryDays,
            };
        }

        public static IEnumerable<PricePlanDTO> ToViewModel(this IEnumerable<PricePlan> plans)
        {
            return plans.Select(p => new PricePlanDTO
            {
                id = p.Id,
                name = p.Name,
                description = p.Description,
                price = p.Price,
                bill_frequency = (BillingFrequency)p.BillFrequencyValue,
            });
        }

        public static PickuplistDTO ToViewModel(this PickupList list)
        {
            return new PickuplistDTO { id = ToGuid(list.Id) ?? Guid.Empty, name = list.Name };
        }

        public static IEnumerable<PickuplistDTO> ToViewModel(this IEnumerable<PickupList> lists)
        {
            return lists == null ? null : lists.Select(l => l.ToViewModel()).ToList();
        }

        public static IEnumerable<PickuplistValueDTO> ToViewModel(this IEnumerable<PickupListValue> values)
        {
            return values == null ? null : values.Select(v => new PickuplistValueDTO
            {
                item_id = v.ItemId,
                item_name = v.ItemName,
                description = v.Description,
            }).ToList();
        }
    }
}
