/*
 * Returns pickup lists and their values for the calling tenant from the pickup list service. Each
 * list DTO gets its values through a separate service call, so listing all lists makes one extra
 * call per list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;

using NorbeVex.RestApiSDK;
using NorbeVex.ServiceContracts.Configuration;

namespace ProjectManagementWeb.WebApp.api
{
    public class PickuplistsController : CelloApiController
    {
        IPickupListService service;
        public PickuplistsController()
        {
            this.service = NorbeVex.Library.ServiceLocator.Resolve<IPickupListService>();
        }
        [HttpGet]
        public IEnumerable<PickuplistDTO> get_pickup_lists()
        {
            var res = service.GetAllPickupLists(TenantId.ToString());
            var arr = res.ToViewModel();

            // The values loop is skipped when the mapping yields null.
            if (arr != null)
            {
                foreach (var row in arr)
                {
                    var lvals = this.service.GetPickupListValues(row.id.ToString(), TenantId.ToString());
                    row.values = lvals.ToViewModel();
                }
            }

            return arr;
        }

        [HttpGet]
        public PickuplistDTO get_pickup_list([Required]Guid pickuplist_id) 
        {
            // The details lookup takes only the list id, and an unknown id becomes a 404; the
            // caller's tenant is applied only when the values are loaded.
            var rs = this.service.GetPickupListDetails(pickuplist_id.ToString());

            if (rs == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Invalid Pickup list id is passed.!") });
            }

            var vallist = this.service.GetPickupListValues(rs.Id, TenantId.ToString());

            var dt = rs.ToViewModel();
            dt.values = vallist.ToViewModel();

            return dt;
        }
    }
}
