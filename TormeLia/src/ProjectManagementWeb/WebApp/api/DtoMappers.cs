/*
 * Converts the entities returned by the tenant, licence, package, pickup list, event, metering,
 * analytics, metadata and notification services into the REST API's snake_case DTOs, and turns a
 * few DTOs back into entities. Id strings become Guids through ToGuid, which gives null for text
 * that does not parse; required DTO ids then fall back to Guid.Empty, while optional ones stay
 * null. In the other direction, Guid.Empty and null DTO values map back to null or to the stored
 * value. Several collection overloads return null for null input, most materialize with ToList,
 * and the price plan overload returns a deferred sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Billing.Model;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ProductAnalytics;
using NorbeVex.Notification.Model;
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
        /// <summary>
        /// Accepts any text Guid.TryParse accepts; null, empty or malformed text gives null instead
        /// of an exception.
        /// </summary>
        private static Guid? ToGuid(string value)
        {
            Guid id;
            return Guid.TryParse(value, out id) ? id : (Guid?)null;
        }

        /// <summary>
        /// Matches the approval status ignoring letter case. The TryParse result is ignored, so a
        /// missing or unknown status leaves the enum's default value. A TenantCode that is not a
        /// Guid gives tenant_id Guid.Empty.
        /// </summary>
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

        /// <summary>
        /// Requires tenant.TenantDetails to be set.
        /// </summary>
        public static TenantDTO ToViewModel(this Tenant tenant)
        {
            return tenant.TenantDetails.ToViewModel();
        }

        /// <summary>
        /// Materializes the result with ToList, so each tenant is mapped once here; unlike the
        /// licence overload, a null sequence is not turned into null.
        /// </summary>
        public static IEnumerable<TenantDTO> ToViewModel(this IEnumerable<Tenant> tenants)
        {
            return tenants.Select(t => t.ToViewModel()).ToList();
        }

        /// <summary>
        /// Keeps the keys unchanged and maps only the values.
        /// </summary>
        public static Dictionary<string, TenantDTO> ToViewModel(this Dictionary<string, TenantDetails> tenants)
        {
            return tenants.ToDictionary(t => t.Key, t => t.Value.ToViewModel());
        }

        /// <summary>
        /// package_id falls back to Guid.Empty when PackageId does not parse, while tenant_id and
        /// price_plan_id stay null.
        /// </summary>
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

        /// <summary>
        /// A null list maps to null rather than to an empty list.
        /// </summary>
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
            // Each field keeps the stored value when the DTO leaves it unset: null for the
            // nullable ids, counts and dates, Guid.Empty for package_id and default(DateTime) for
            // validity_start. For example, a DTO carrying only number_of_users 25 changes just
            // NumberOfUsers. oldVersion is changed in place and returned, so it must not be null.
            oldVersion.TenantId = dto.tenant_id.HasValue ? dto.tenant_id.ToString() : oldVersion.TenantId;
            oldVersion.PackageId = dto.package_id == Guid.Empty ? oldVersion.PackageId : dto.package_id.ToString();
            oldVersion.PricePlanId = dto.price_plan_id.HasValue ? dto.price_plan_id.ToString() : oldVersion.PricePlanId;
            oldVersion.NumberOfUsers = dto.number_of_users ?? oldVersion.NumberOfUsers;
            oldVersion.ValidityStart = dto.validity_start == default(DateTime) ? oldVersion.ValidityStart : dto.validity_start;
            oldVersion.ValidityEnd = dto.validity_end ?? oldVersion.ValidityEnd;
            oldVersion.TrialEndDate = dto.trial_end_date ?? oldVersion.TrialEndDate;
            return oldVersion;
        }

        /// <summary>
        /// Both dictionary levels keep their keys, and each Feature is reduced to its code, name
        /// and module code.
        /// </summary>
        public static Dictionary<string, Dictionary<string, FeatureDTO>> ToViewModel(this Dictionary<string, Dictionary<string, Feature>> features)
        {
            return features.ToDictionary(m => m.Key, m => m.Value.ToDictionary(f => f.Key, f => new FeatureDTO
            {
                feature_code = f.Value.FeatureCode,
                feature_name = f.Value.FeatureName,
                module_code = f.Value.FeatureModuleCode,
            }));
        }

        /// <summary>
        /// Has the same two-level shape as the feature overload; usages also carry their type,
        /// threshold and invoicing flag.
        /// </summary>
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

        /// <summary>
        /// package_id falls back to Guid.Empty, and tenant_id stays null when it does not parse.
        /// </summary>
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

        /// <summary>
        /// Returns a deferred Select, so the mapping runs again each time the result is enumerated.
        /// bill_frequency is cast from the stored number, so BillingFrequency members are matched
        /// by value; a number with no member passes through as an unnamed enum value.
        /// </summary>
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

        /// <summary>
        /// An Id that does not parse gives Guid.Empty.
        /// </summary>
        public static PickuplistDTO ToViewModel(this PickupList list)
        {
            return new PickuplistDTO { id = ToGuid(list.Id) ?? Guid.Empty, name = list.Name };
        }

        /// <summary>
        /// A null list maps to null; otherwise each list is mapped once into a new list.
        /// </summary>
        public static IEnumerable<PickuplistDTO> ToViewModel(this IEnumerable<PickupList> lists)
        {
            return lists == null ? null : lists.Select(l => l.ToViewModel()).ToList();
        }

        /// <summary>
        /// A null sequence gives null; the values are copied field by field with no id conversion.
        /// </summary>
        public static IEnumerable<PickuplistValueDTO> ToViewModel(this IEnumerable<PickupListValue> values)
        {
            return values == null ? null : values.Select(v => new PickuplistValueDTO
            {
                item_id = v.ItemId,
                item_name = v.ItemName,
                description = v.Description,
            }).ToList();
        }
    
        /// <summary>
        /// Used for required ids: text that does not parse gives Guid.Empty, never null.
        /// </summary>
        private static Guid ToGuidOrEmpty(string value)
        {
            return ToGuid(value) ?? Guid.Empty;
        }

        /// <summary>
        /// Required ids use Guid.Empty, while tenant_id stays nullable. priority and
        /// event_job_execution_status are cast between enums by their underlying number, so the DTO
        /// and entity enums must agree on values, not names.
        /// </summary>
        public static EventDTO ToViewModel(this Event e)
        {
            return new EventDTO
            {
                id = ToGuidOrEmpty(e.Identifier),
                event_id = ToGuidOrEmpty(e.EventId),
                event_name = e.EventName,
                event_description = e.EventDescription,
                user_id = ToGuidOrEmpty(e.UserId),
                template_id = e.TemplateId,
                transformed_description = e.TransformedDescription,
                parameter_xml = e.EventParameterXml,
                tenant_id = ToGuid(e.TenantId),
                subject_id = e.SubjectId,
                subject_type = e.SubjectType,
                subject_xml_value = e.SubjectXmlValue,
                target_id = e.TargetId,
                target_type = e.TargetType,
                target_xml_value = e.TargetXmlValue,
                context_id = e.ContextId,
                context_type = e.ContextType,
                context_xml_value = e.ContextXmlValue,
                created_on = e.CreatedOn,
                created_by = ToGuidOrEmpty(e.CreatedBy),
                status = e.Status,
                priority = (EventPriorityDTO)e.Priority,
                event_job_execution_status = (EventStatusDTO)e.EventStatus,
            };
        }

        /// <summary>
        /// Maps every event once into a materialized list.
        /// </summary>
        public static IEnumerable<EventDTO> ToViewModel(this IEnumerable<Event> events)
        {
            return events.Select(e => e.ToViewModel()).ToList();
        }

        /// <summary>
        /// Creates a new Event rather than updating a stored one. Guid fields become their text
        /// form, so an unset user_id becomes Guid.Empty's text instead of null, while a missing
        /// tenant_id becomes null. Identifier, status, creation fields and the transformed
        /// description are not taken from the DTO.
        /// </summary>
        public static Event ToBusinessEntity(this EventDTO dto)
        {
            return new Event
            {
                EventId = dto.event_id.ToString(),
                EventName = dto.event_name,
                EventDescription = dto.event_description,
                UserId = dto.user_id.ToString(),
                TemplateId = dto.template_id,
                EventParameterXml = dto.parameter_xml,
                TenantId = dto.tenant_id.HasValue ? dto.tenant_id.ToString() : null,
                SubjectId = dto.subject_id,
                SubjectType = dto.subject_type,
                SubjectXmlValue = dto.subject_xml_value,
                TargetId = dto.target_id,
                TargetType = dto.target_type,
                TargetXmlValue = dto.target_xml_value,
                ContextId = dto.context_id,
                ContextType = dto.context_type,
                ContextXmlValue = dto.context_xml_value,
                Priority = (EventPriority)dto.priority,
            };
        }

        /// <summary>
        /// A log id that does not parse gives Guid.Empty, and an unparsable tenant gives null.
        /// </summary>
        public static IEnumerable<MeteringLogDTO> ToViewModel(this IEnumerable<MeteringLog> logs)
        {
            return logs.Select(l => new MeteringLogDTO
            {
                id = ToGuidOrEmpty(l.Id),
                usage_code = l.UsageCode,
                tenant_id = ToGuid(l.TenantId),
                logged_date = l.LoggedDate,
                logged_by = l.LoggedBy,
                amount = l.Amount,
            }).ToList();
        }

        /// <summary>
        /// Copies usage values unchanged; no ids are converted here.
        /// </summary>
        public static IEnumerable<UsageDetailDTO> ToViewModel(this IEnumerable<UsageDetail> usages)
        {
            return usages.Select(u => new UsageDetailDTO
            {
                usage_code = u.UsageCode,
                usage_name = u.UsageName,
                usage_type = u.UsageType,
                module_code = u.ModuleCode,
                threshold = u.Threshold,
                can_generate_invoice = u.CanGenerateInvoice,
                amount = u.Amount,
            }).ToList();
        }

        /// <summary>
        /// A record id that does not parse gives Guid.Empty, and an unparsable tenant gives null;
        /// the result is materialized.
        /// </summary>
        public static IEnumerable<ProductAnalyticsDTO> ToViewModel(this IEnumerable<ProductAnalytics> items)
        {
            return items.Select(a => new ProductAnalyticsDTO
            {
                id = ToGuidOrEmpty(a.Id),
                tenant_id = ToGuid(a.TenantId),
                controller_name = a.ControllerName,
                action_name = a.ActionName,
                url = a.CurrentUrl,
                request_method = a.RequestMethod,
                response_status_code = a.ResponseStatusCode,
                response_length = a.ResponseLength,
                exception_details = a.ExceptionDetails,
                ip_address = a.IPAddress,
                browser_details = a.BrowserDetails,
                session_id = a.SessionId,
                time_stamp = a.TimeStamp,
            }).ToList();
        }

        /// <summary>
        /// Reverses the analytics mapping: a Guid.Empty id and a missing tenant both become null on
        /// the entity, and every other field is copied as sent.
        /// </summary>
        public static ProductAnalytics ToBusinessEntity(this ProductAnalyticsDTO dto)
        {
            return new ProductAnalytics
            {
                Id = dto.id == Guid.Empty ? null : dto.id.ToString(),
                TenantId = dto.tenant_id.HasValue ? dto.tenant_id.ToString() : null,
                ControllerName = dto.controller_name,
                ActionName = dto.action_name,
                CurrentUrl = dto.url,
                RequestMethod = dto.request_method,
                ResponseStatusCode = dto.response_status_code,
                ResponseLength = dto.response_length,
                ExceptionDetails = dto.exception_details,
                IPAddress = dto.ip_address,
                BrowserDetails = dto.browser_details,
                SessionId = dto.session_id,
                TimeStamp = dto.time_stamp,
            };
        }

        /// <summary>
        /// An entity's metadata as seen by the given tenant.
        /// </summary>
        public static EntityMetadataDTO ToViewModel(this EntityMetaData entity, Guid tenantId)
        {
            // tenant_id is the caller's tenant, not a value read from the entity, while each field
            // keeps its own parsed TenantId (null when not a Guid). Null privilege, feature or
            // field collections stay null rather than becoming empty arrays, and fields follow the
            // dictionary's value order.
            return new EntityMetadataDTO
            {
                entity_id = entity.EntityIdentifier,
                entity_name = entity.EntityName,
                tenant_id = tenantId,
                referenced_schema = entity.ReferencedSchema,
                schema_table_name = entity.SchemaTableName,
                extended_schema_table_name = entity.ExtendedSchemaTableName,
                privileges = entity.EntityPrivileges == null ? null : entity.EntityPrivileges.ToArray(),
                features = entity.EntityFeatures == null ? null : entity.EntityFeatures.ToArray(),
                fields = entity.FieldsMetaData == null ? null : entity.FieldsMetaData.Values.Select(f => new EntityFieldMetadataDTO
                {
                    field_id = f.EntityFieldIdentifier,
                    entity_id = f.EntityId,
                    tenant_id = ToGuid(f.TenantId),
                    field_name = f.Name,
                    type_id = f.TypeID,
                    validation_regex = f.ValidationRegEx,
                    is_unique = f.IsUnique,
                    length = f.Length,
                    pickup_list_id = f.PickupListId,
                    mapped_column_name = f.MappedColumnName,
                    reference_table_name = f.ReferenceTableName,
                    reference_entity_id = f.ReferenceEntityId,
                    reference_column_name = f.ReferenceColumnName,
                    extn_columndetails_id = f.ExtnColumnDetailsId,
                }).ToArray(),
                primary_key = entity.PrimaryKeyName,
                extn_schema_table_connection_name = entity.ExtnSchemaTableConnectionName,
                is_extensible = entity.IsExtensible,
                entity_schema_table_connection_string_name = entity.EntitySchemaTableConnectionStringName,
                display_column_name = entity.DisplayColumnName,
                tenant_id_column_name = entity.TenantIdColumnName,
            };
        }

        /// <summary>
        /// Every entity in the list is mapped with the same tenantId.
        /// </summary>
        public static IEnumerable<EntityMetadataDTO> ToViewModel(this IEnumerable<EntityMetaData> entities, Guid tenantId)
        {
            return entities.Select(e => e.ToViewModel(tenantId)).ToList();
        }

        /// <summary>
        /// Null input gives null; the ids follow the same Guid.Empty and null fallbacks, and
        /// NotificationStatus is sent as its ToString text.
        /// </summary>
        public static IEnumerable<EmailAuditDTO> ToViewModel(this IEnumerable<NotificationAudit> audits)
        {
            return audits == null ? null : audits.Select(a => new EmailAuditDTO
            {
                id = ToGuidOrEmpty(a.Id),
                notification_id = ToGuidOrEmpty(a.NotificationId),
                tenant_id = ToGuid(a.TenantId),
                notification_status = a.NotificationStatus.ToString(),
                created_on = a.CreatedOn,
            }).ToList();
        }
    }
}
