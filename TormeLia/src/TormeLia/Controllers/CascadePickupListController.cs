/*
 * Returns, as JSON, the child pickup-list items tied to one selected parent pickup-list value. The
 * action looks up the parent value for the tenant and fetches the parent list's parent-child
 * relationship metadata. It then takes the mapping whose SourceId matches the requested child list
 * and filters through the proxy by parent list id and value id. A missing value, child id, mapping
 * or item data yields null.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using NorbeVex.Model.Configuration;
using NorbeVex.View;
using NorbeVex.ServiceProxies.Configuration;

namespace TormeLia.Controllers
{
    [HandleError]
    public class CascadePickupListController : CelloController
    {
        public JsonResult GetChildPickupListDetails(string parentPickupListId, string parentPickupListValueItemId, string childPickupListId, string parentTenantId)
        {
            // The tenant comes only from the parentTenantId argument.
            string tenantId = parentTenantId;
            PickupListValue pickupListValue = PickupListProxy.GetPickupListValue(parentPickupListValueItemId, parentPickupListId, tenantId);

            // If one record is found against the given pickUpListItemId
            if (pickupListValue != null && !string.IsNullOrEmpty(childPickupListId))
            {
                // get pickup list mapping
                List<RelationshipMetaData> mapppingData = PickupListProxy.GetRelationshipMetaData(parentPickupListId, tenantId, Relation.ParentChild, string.Empty);

                if (mapppingData != null && mapppingData.Count > 0)
                {
                    PickupListFilter filter = new PickupListFilter()
                    {
                        PickupListId = parentPickupListId,
                        PickupListValueId = pickupListValue.Id
                    };

                    foreach (RelationshipMetaData meta in mapppingData)
                    {
                        // Both ids are trimmed, but the comparison is case-sensitive.
                        if (!childPickupListId.Trim().Equals(meta.SourceId.Trim()))
                            continue;

                        // filter based on the mapping
                        pickupListValue = PickupListProxy.FilterParentPickupList(meta.SourceId, meta.TenantId, filter);

                        if (pickupListValue != null && pickupListValue.Details != null && pickupListValue.Details.ItemArray != null)
                            return Json(pickupListValue.Details.ItemArray, JsonRequestBehavior.AllowGet);

                        // The first matching mapping ends the search, so later matching mappings
                        // are never tried.
                        return null;
                    }
                }
            }
            return null;
        }
    }
}
