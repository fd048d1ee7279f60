/*
 * Serves event audit queries and event registration for a tenant. Reads go through the audit
 * service and writes through the event register, both resolved from the service locator on
 * construction. Search paging values are normalized to defaults and then turned into an inclusive
 * record range.
 */
using System;
using System.Collections.Generic;

using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;

using NorbeVex.RestApiSDK;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.EventScheduler.EventPublishingEngine;

namespace ProjectManagementWeb.WebApp.api
{
    public class EventsController : CelloApiController
    {
        IEventAuditService auditService;
        IEventRegister registerService;

        public EventsController()
        {
            this.auditService = NorbeVex.Library.ServiceLocator.Resolve<IEventAuditService>();
            this.registerService = NorbeVex.Library.ServiceLocator.Resolve<IEventRegister>();
        }
        [HttpPost]
        public IEnumerable<EventDTO> get_all_events(EventAduitSearchConditionDTO condition)
        {
            if (condition == null) condition = new EventAduitSearchConditionDTO();
            // Non-positive paging values fall back to 100 records on page 1.
            if (condition.pageSize <= 0) condition.pageSize = 100;
            if (condition.pageNo <= 0) condition.pageNo = 1;

            

            // Record bounds are one-based and inclusive: pageNo 3 with pageSize 100 gives
            // RecordStart 201 and RecordEnd 300. Results are sorted newest first and limited to
            // the calling tenant, whatever the condition holds.
            var searchResult = this.auditService.GetEventAuditDetails(new NorbeVex.EventScheduler.Model.EventAuditSearchCondition
            {
                TenantId = TenantId.ToString(),
                FromLogTime = condition.fromLogTime,
                ToLogTime = condition.toLogTime,
                
                SortString = "EventAudit_CreatedOn",
                SortExpression = "DESC",
                RecordStart = ((condition.pageNo - 1) * condition.pageSize) + 1,
                RecordEnd = condition.pageNo * condition.pageSize
            });

            // Null is returned when either the result or its inner collection is null.
            return
                (searchResult != null && searchResult.Result != null) ?
                searchResult.Result.Values.ToViewModel() : null;
        }

        [HttpGet]
        public EventDTO get_event([Required]Guid event_id, Guid? tenant_id = null) 
        {
            NorbeVex.Library.Guard.NullGuid("event_id", event_id);
            // Guid.Empty is treated the same as an absent tenant id.
            if (!tenant_id.HasValue || tenant_id.Value.Equals(Guid.Empty)) tenant_id = this.TenantId;

            var searchResult = this.auditService.GetEventAuditById(event_id.ToString(), tenant_id.Value.ToString());

            return (searchResult != null) ? searchResult.ToViewModel() : null;

        }

        [HttpPost]
        public HttpResponseMessage register_event(EventDTO model)
        {
            NorbeVex.Library.Guard.NullGuid("event_id", model.event_id);
            NorbeVex.Library.Guard.NullGuid("user_id", model.user_id);  
            // The tenant is filled on the model before conversion so that the business entity
            // carries it.
            if (!model.tenant_id.HasValue || model.tenant_id.Value.Equals(Guid.Empty)) model.tenant_id = this.TenantId;

            var data = model.ToBusinessEntity();

            registerService.RegisterEvent(data);

            // Answers 201 with no body; the registered event is not echoed back.
            var response = Request.CreateResponse(HttpStatusCode.Created);
            
            return response;
        }
    }
}
