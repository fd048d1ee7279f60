/*
 * Exposes a tenant's settings over HTTP as a flat string-to-string attribute dictionary, backed by
 * a settings service resolved in the constructor. Reads return, and updates edit, the
 * Setting.Attributes of the stored TenantSetting, while deletes act on either one attribute or the
 * whole record. Where tenant_id is omitted, the handlers fall back to the TenantId of the
 * CelloApiController base class.
 */
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.Library;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NorbeVex.Model.SettingsManagement;
namespace ProjectManagementWeb.WebApp.api
{
    public class TenantSettingsController : CelloApiController
    {
        private ITenantSettingsService service;
        public TenantSettingsController()
        {
            service = ServiceLocator.Resolve<ITenantSettingsService>();
        }
        /// <summary>
        /// Get tenant settings
        /// </summary>
        public Dictionary<string, string> get_tenant_setting(Guid? tenant_id = null)
        {
            // An omitted tenant_id means the caller's own tenant, so the lookup always receives an
            // identifier string.
            if (!tenant_id.HasValue) tenant_id = this.TenantId;
            TenantSetting tenantSettings = service.GetTenantSettings(tenant_id.ToString());
            if (tenantSettings == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }
            return tenantSettings.Setting.Attributes;
        }

        /// <summary>
        /// Get tenant settings By attribute set ID
        /// </summary>
        public Dictionary<string, string> get_tenant_setting(Guid tenant_id, string attributeSet_id)
        {
            // Unlike the overload above, tenant_id is required here and the lookup is narrowed to
            // the given attribute set; a missing result still becomes 404.
            TenantSetting tenantSettings = service.GetTenantSettings(tenant_id.ToString(), attributeSet_id);
            if (tenantSettings == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }
            return tenantSettings.Setting.Attributes;
        }

        /// <summary>
        /// Add/Update the tenant settings
        /// </summary>
        public HttpResponseMessage put_tenant_setting([FromBody] Dictionary<string, string> attributes, [FromUri] Guid? tenant_id = null)
        {
            // An absent or empty body is refused with 400 before any lookup, so nothing is read or
            // written for it.
            if (attributes == null || attributes.Count == 0)
            {
                return Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, "Send at-least one attribute");
            }
            if (!tenant_id.HasValue) tenant_id = this.TenantId;

            // Existing settings are loaded first and the sent attributes are merged into them, so
            // keys not in the request keep their stored values; a tenant without settings gets 404
            // rather than a new record.
            var currentset = service.GetTenantSettings(tenant_id.ToString());
            if (currentset == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            // Example: stored {a:1, b:2} and sent {b:3, c:4} leave {a:1, b:3, c:4} to be saved.
            foreach (var kv in attributes)
            {
                if (currentset.Setting.Attributes.ContainsKey(kv.Key))
                {
                    currentset.Setting.Attributes[kv.Key] = kv.Value;
                }
                else
                {
                    currentset.Setting.Attributes.Add(kv.Key, kv.Value);
                }
            }

            service.UpdateTenantSettings(currentset);
            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Delete tenant settings
        /// </summary>
        public HttpResponseMessage delete_tenant_setting(string attribute_id = null, Guid? tenant_id = null)
        {
            if (!tenant_id.HasValue) tenant_id = this.TenantId;
            // A null or empty attribute_id permanently removes the tenant's whole settings record;
            // otherwise only that attribute is deleted. Both paths answer 204.
            if (!string.IsNullOrEmpty(attribute_id))
            {
                service.DeleteTenantSettingsByAttribute(tenant_id.ToString(), attribute_id);
            }
            else
            {
                service.PermanentDeleteTenantSettings(tenant_id.ToString());
            }
            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }
    }
}
