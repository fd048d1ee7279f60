/*
 * Exposes a tenant's entity metadata and the extended custom-field rows attached to a referenced
 * record, passing every read and write to the data management service resolved in the constructor.
 * Each action with an optional tenant_id falls back to the calling tenant. It converts the ids to
 * strings for the service and maps the service models to DTOs. Missing metadata or missing rows
 * become 404 responses with a plain-text body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;

using NorbeVex.RestApiSDK;
using NorbeVex.ServiceContracts.DataManagement;

namespace ProjectManagementWeb.WebApp.api
{
    public class EntityMetadatasController : CelloApiController
    {
        /// <summary>
        /// Resolved once per controller instance through the service locator and shared by every
        /// action.
        /// </summary>
        IDataManagementService service;
        public EntityMetadatasController()
        {
            this.service = NorbeVex.Library.ServiceLocator.Resolve<IDataManagementService>();
        }

        public IEnumerable<EntityMetadataDTO> get_all_entity_metadatas(Guid? tenant_id = null)
        {
            // A missing tenant_id falls back to the calling tenant before the Value access further
            // down.
            if(tenant_id == null) tenant_id = this.TenantId;

            var dict = this.service.GetAllEntityMetaData(tenant_id.ToString());
            // A null dictionary from the service yields null rather than an empty list; otherwise
            // only the dictionary's values are mapped and the keys are dropped.
            return 
                (dict != null) ?
                dict.Values.ToViewModel(tenant_id.Value) : null;
        }        

        public EntityMetadataDTO get_entity_metadata([Required]string entity_id, Guid? tenant_id = null) 
        {
            if (tenant_id == null) tenant_id = this.TenantId;

            var res = this.service.GetEntityMetaData(entity_id, tenant_id.ToString());
            // An unknown entity id is reported as 404 with a plain-text body instead of returning
            // null.
            if (res == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Invalid entity id was  passed!") });
            }
            return res.ToViewModel(tenant_id.Value);
        }

        public CustomDataDTO get_custom_data([Required]string ref_id, [Required]string entity_id, Guid? tenant_id = null)
        {
            if (tenant_id == null) tenant_id = this.TenantId;

            var dt = this.service.GetExtendedEntityRow(entity_id, tenant_id.ToString(), ref_id.ToString());
            if (dt == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Invalid details are passed!") });
            }

            // The response echoes the lookup keys, including the resolved tenant, alongside the
            // field values.
            var d = new CustomDataDTO { entity_id = entity_id, ref_id = ref_id.ToString(), tenant_id = tenant_id };

            if (dt != null && dt.ExtendedEntityColumnValues != null)
            {
                // Each column becomes one field_id/value pair taken from the dictionary key and
                // the column's Value; when the row has no column values, data stays unset.
                d.data =
                    dt.ExtendedEntityColumnValues.Select(x => new FieldDataDTO { field_id = x.Key, value = x.Value.Value }).ToArray();
            }

            return d;
        }

        public HttpResponseMessage put_custom_data([Required]CustomDataDTO data)
        {
            NorbeVex.Library.Guard.Null("CustomDataDTO", data, false);

            // Filling tenant_id on the DTO itself means the 201 response body shows the tenant
            // actually used.
            if (data.tenant_id == null) data.tenant_id = this.TenantId;

            var row = new NorbeVex.Model.DataManagement.ExtendedEntityRow
            {
                EntityIdentifier = data.entity_id,
                TenantId = data.tenant_id.ToString(),
                ReferenceId = data.ref_id.ToString(),
                ExtendedEntityColumnValues = new Dictionary<string, NorbeVex.Model.DataManagement.ExtendedEntityColumn>()
            };

            if (data.data != null)
            {
                foreach (var row1 in data.data)
                {
                    // Dictionary.Add throws on a repeated key, so each field_id may appear only
                    // once in the request; the field id also serves as the column's Id and entity
                    // field identifier.
                    row.ExtendedEntityColumnValues.Add(row1.field_id, new NorbeVex.Model.DataManagement.ExtendedEntityColumn {
                        EntityFieldIdentifier = row1.field_id, Id =  row1.field_id, Value = row1.value
                    });
                }
            }

            // The row is built fresh from the posted fields only and handed to the service under
            // the entity, tenant and reference ids.
            this.service.SaveExtendedEntityRow(data.entity_id, data.tenant_id.ToString(), row, data.ref_id.ToString());
            return Request.CreateResponse(HttpStatusCode.Created, data);

        }

        public HttpResponseMessage delete_custom_data([Required]string ref_id, [Required]string entity_id, Guid? tenant_id = null)
        {
            if (tenant_id == null) tenant_id = this.TenantId;

            // The row is read first so that deleting a nonexistent row answers 404 instead of
            // reaching the service's delete.
            var dt = this.service.GetExtendedEntityRow(entity_id, tenant_id.ToString(), ref_id.ToString());
            if (dt == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Invalid details are passed!") });
            }

            this.service.DeleteExtendedEntityRow(entity_id, tenant_id.ToString(), ref_id.ToString());
            return Request.CreateResponse(HttpStatusCode.NoContent);
        }
    }
}
