/*
 * Records and searches product analytics entries through the product analytics service. Searches
 * are sorted newest first by timestamp and paged by offset. Posted entries are stamped with the
 * server's local time and the calling user before they are saved. The stored id is then returned
 * to the client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;

using NorbeVex.RestApiSDK;
using NorbeVex.ServiceContracts.ProductAnalytics;
using NorbeVex.Model.ProductAnalytics;

namespace ProjectManagementWeb.WebApp.api
{
    public class ProductAnalyticsController : CelloApiController
    {
        IProductAnalyticsService service;
        public ProductAnalyticsController()
        {
            this.service = NorbeVex.Library.ServiceLocator.Resolve<IProductAnalyticsService>();
        }

        [HttpPost]
        public IEnumerable<ProductAnalyticsDTO> get_all_product_analytics(ProductAnalyticsSearchConditionDTO condition) 
        {
            NorbeVex.Library.Guard.Null("condition", condition, true);

            // Offset is one-based: page_no 2 with page_size 50 gives Offset 51. The average
            // response time is converted to an int with Convert.ToInt32.
            var searchResult = service.GetProductAnalyticsLog(new ProductAnalyticsSearchCondition
            {
                TenantId = condition.tenant_id.ToString(), 
                FromDate = condition.from_date, 
                ToDate = condition.to_date, 
                UserId = condition.user_id.ToString(), 
                HasError = condition.has_error,
                ResponseTime = Convert.ToInt32(condition.avg_response_time),
                SortString = "ProductAnalytics_TimeStamp", 
                SortDirection = "DESC",
                Offset = ((condition.page_no - 1) * condition.page_size) + 1, 
                PageSize = condition.page_size
            });

            return (searchResult != null) ? searchResult.Values.ToViewModel() : null;
        }

        public HttpResponseMessage post_product_analytics([Required]ProductAnalyticsDTO vm)
        {
            NorbeVex.Library.Guard.Null("vm", vm, true);
            if (vm.tenant_id == null) vm.tenant_id = this.TenantId;

            ProductAnalytics entity = vm.ToBusinessEntity();

            // CreatedOn uses the server's local time, not UTC.
            entity.CreatedOn = DateTime.Now;
            // Both UserId and CreatedBy are set to the authenticated caller, whatever user the DTO
            // names.
            entity.UserId = entity.CreatedBy = UserId.ToString();

            service.AddProductAnalytics(entity);

            // Reads back the id that the add assigned to the entity, so the 201 body carries the
            // new id; Guid.Parse throws if that id is not a GUID string.
            vm.id = Guid.Parse(entity.Id);

            var response = Request.CreateResponse(HttpStatusCode.Created, vm);
            return response;
        }
    }
}
