using NorbeVex.Library;
using NorbeVex.Model.Configuration;
using NorbeVex.ServiceContracts.Configuration;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.ServiceProxies.Configuration
{
    /// <summary>
    /// Gets the List from pickuplist Service
    /// </summary>
    public static class PickupListProxy
    {
        /// <summary>
        /// Gets the list from pickup list
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns>
        /// Returns the <see cref="T:PickupList"/> list
        /// </returns>
        public static List<PickupList> GetPickupLists(string tenantCode)
        {
            // The service is looked up on every call and never cached, so a change in the
            // locator's registration takes effect on the next call. An unregistered type fails
            // here, before any tenant code is sent.
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // Whatever the service returns, null or an empty list, is passed back unchanged with
            // no filtering or copying.
            return pickupListService.GetPickupLists(tenantCode);
        }

        /// <summary>
        /// Gets the pick up lists with its item.
        /// </summary>
        /// <param name="pickupListIds">The pickup list ids</param>
        /// <returns></returns>
        public static Dictionary<string, PickupList> GetPickupListDetails(string[] pickupListIds)
        {
            // The lookup is the same as in every other method of this class. All checks on the ids
            // are left to the service.
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This overload takes many ids and returns a dictionary keyed by string. The single-id
            // overload below returns one list.
            return pickupListService.GetPickupListDetails(pickupListIds);
        }

        /// <summary>
        /// Gets the picklist details.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns></returns>
        public static PickupList GetPickupListDetails(string pickupListId)
        {
            // A null or unknown id is forwarded as is. This gateway adds no check of its own.
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            return pickupListService.GetPickupListDetails(pickupListId);
        }

        /// <summary>
        /// Get pickup list details based on name
        /// </summary>
        /// <param name="pickupListName">name of pickuplist name</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>Pickuplist details</returns>
        public static PickupList GetPickupListDetailsByName(string pickupListName, string tenantId)
        {
            // The lookup takes both a name and a tenant id, so the same name can resolve
            // differently for each tenant.
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            return pickupListService.GetPickupListDetailsByName(pickupListName, tenantId);
        }

        /// <summary>
        /// Adds the pick up list.
        /// </summary>
        /// <param name="pickupList">The pickup list.</param>
        /// <returns></returns>
        public static string AddPickupList(PickupList pickupList)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The returned string comes straight from the service. The gateway reads no meaning
            // into it.
            return pickupListService.AddPickupList(pickupList);
        }

        /// <summary>
        /// Updates the picklist.
        /// </summary>
        /// <param name="pickupList">The pickup list.</param>
        /// <returns></returns>
        public static string UpdatePickupList(PickupList pickupList)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // Any exception the update throws reaches the caller unchanged.
            return pickupListService.UpdatePickupList(pickupList);
        }

        /// <summary>
        /// Deactivate the picklist.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        public static void DeactivatePickupList(string pickupListId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // This call returns nothing, so the caller gets no result to check here. Failures show
            // only as exceptions.
            pickupListService.DeactivatePickupList(pickupListId);
        }

        /// <summary>
        /// Gets the pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        public static List<PickupListValue> GetPickupListValues(string pickupListId, string tenantCode)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This overload is keyed by tenant code. GetAllPickupListValues is keyed by tenant id
            // and, by its summary, returns inactive values too.
            return pickupListService.GetPickupListValues(pickupListId, tenantCode);
        }
   

        /// <summary>
        /// Gets the pickup list item.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns></returns>
        public static PickupListValue GetPickupListValue(string pickupListValueId, string pickupListId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This overload passes no tenant argument. The three-argument overload below adds a
            // tenant code.
            return pickupListService.GetPickupListValue(pickupListValueId, pickupListId);
        }

        /// <summary>
        /// Gets the pickup list item.
        /// </summary>
        /// <param name="pickupListValueItemId">The pickup list value item id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        public static PickupListValue GetPickupListValue(string pickupListValueItemId, string pickupListId, string tenantCode)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // Argument order matters: value item id, then list id, then tenant code. All three are
            // strings, so a swap still compiles.
            return pickupListService.GetPickupListValue(pickupListValueItemId, pickupListId, tenantCode);
        }

        /// <summary>
        /// Adds the pickup list item.
        /// </summary>
        /// <param name="pickupListValue">The pickup list value.</param>
        /// <returns></returns>
        public static string AddPickupListValue(PickupListValue pickupListValue)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The single-value overload returns a string. The list overload below returns only a
            // bool.
            return pickupListService.AddPickupListValue(pickupListValue);
        }

        /// <summary>
        /// Adds the pickup list value.
        /// </summary>
        /// <param name="lstPickUPListValues">The pickup list values.</param>
        /// <returns></returns>
        public static bool AddPickupListValue(List<PickupListValue> lstPickUPListValues)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The whole list goes to the service in one call. This gateway does no batching or
            // per-item handling.
            return pickupListService.AddPickupListValue(lstPickUPListValues);
        }

        /// <summary>
        /// Updates the pickup list item.
        /// </summary>
        /// <param name="pickupListValue">The pickup list value.</param>
        /// <returns></returns>
        public static string UpdatePickupListValue(PickupListValue pickupListValue)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The value goes to the service exactly as given.
            return pickupListService.UpdatePickupListValue(pickupListValue);
        }

        /// <summary>
        /// Deactivate the pickup list value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        public static void DeactivatePickupListValue(string pickupListValueId, string pickupListId, string tenantCode)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // This overload deactivates one value. DeactivatePickupListValues below takes no value
            // id.
            pickupListService.DeactivatePickupListValue(pickupListValueId, pickupListId, tenantCode);
        }

        /// <summary>
        /// Deactivates the pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void DeactivatePickupListValues(string pickupListId, string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // This overload takes a tenant id, where the single-value overload above takes a
            // tenant code.
            pickupListService.DeactivatePickupListValues(pickupListId, tenantId);
        }

        /// <summary>
        /// Gets the relationship meta data.
        /// </summary>
        /// <param name="filterPickupListId">The filter pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="pickupListId">The picklist id.</param>
        /// <returns></returns>
        public static List<RelationshipMetaData> GetRelationshipMetaData(string filterPickupListId, string tenantId, Relation relation, string pickupListId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // Argument order is filter list id, tenant id, relation, list id. Three of the four
            // are strings, so a swap still compiles.
            return pickupListService.GetRelationshipMetaData(filterPickupListId, tenantId, relation, pickupListId);
        }

        /// <summary>
        /// Gets the relationship meta data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static List<RelationshipMetaData> GetRelationshipMetaData(string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // This tenant-only overload returns a list. Compare it with
            // GetOwnRelationshipMetaData, which has the same signature.
            return pickupListService.GetRelationshipMetaData(tenantId);
        }

        /// <summary>
        /// Gets the parent pickup list value.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static PickupListValue GetParentPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The parameter order here is list id, value id, tenant. That differs from
            // GetPickupListValue, which takes the value id first.
            return pickupListService.GetParentPickupListValueDetails(pickupListId, pickupListValueId, tenantId);
        }

        /// <summary>
        /// Gets the child pickup list value mapping value.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static PickupListValue GetChildPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This method takes the same argument order as the parent lookup above.
            return pickupListService.GetChildPickupListValueDetails(pickupListId, pickupListValueId, tenantId);
        }

        /// <summary>
        /// Filters the parent pickup list.
        /// </summary>
        /// <param name="childPickupListId">The child pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static PickupListValue FilterParentPickupList(string childPickupListId, string tenantId, NorbeVex.Model.Configuration.PickupListFilter filter)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The filter object is passed to the service as given and is not read here.
            return pickupListService.FilterParentPickupList(childPickupListId, tenantId, filter);
        }

        /// <summary>
        /// Filters the child pickup list.
        /// </summary>
        /// <param name="parentPickupListId">The parent pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static PickupListValue FilterChildPickupList(string parentPickupListId, string tenantId, NorbeVex.Model.Configuration.PickupListFilter filter)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // This method mirrors FilterParentPickupList but is keyed by the parent list id.
            return pickupListService.FilterChildPickupList(parentPickupListId, tenantId, filter);
        }

        /// <summary>
        /// Add pickuplist value mapping
        /// </summary>
        /// <param name="pickupListValueMapping">pickuplist value mapping</param>
        /// <returns>return the record id</returns>
        public static string AddPickupListValueMapping(PickupListValueMapping pickupListValueMapping)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The returned string is described as the new record id. It comes unchanged from the
            // service.
            return pickupListService.AddPickupListValueMapping(pickupListValueMapping);
        }

        /// <summary>
        /// Updates the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMapping">The pickup list value mapping.</param>
        public static void UpdatePickupListValueMapping(PickupListValueMapping pickupListValueMapping)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This call updates one mapping. SavePickupListValueMapping below takes a whole list.
            pickupListService.UpdatePickupListValueMapping(pickupListValueMapping);
        }

        /// <summary>
        /// Saves the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMappingList">The pickup list value mapping list.</param>
        public static void SavePickupListValueMapping(List<PickupListValueMapping> pickupListValueMappingList)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // A null or empty list is still forwarded. How it is handled is up to the service.
            pickupListService.SavePickupListValueMapping(pickupListValueMappingList);
        }

        /// <summary>
        /// Add realationship metadata.
        /// </summary>
        /// <param name="relationshipMetaData">The relationship meta data.</param>
        /// <returns></returns>
        public static string AddRelationshipMetaData(RelationshipMetaData relationshipMetaData)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The created record's string is returned as the service gives it.
            return pickupListService.AddRelationshipMetaData(relationshipMetaData);

        }

        /// <summary>
        /// Updates the relationship meta data.
        /// </summary>
        /// <param name="relationshipMetaData">The relationship meta data.</param>
        public static void UpdateRelationshipMetaData(RelationshipMetaData relationshipMetaData)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // Exceptions from the update propagate to the caller.
            pickupListService.UpdateRelationshipMetaData(relationshipMetaData);
        }

        /// <summary>
        /// Soft delete realationship metadata.
        /// </summary>
        /// <param name="relationshipMetaDataId">The relationship meta data id.</param>
        public static void SoftDeleteRelationshipMetaData(string relationshipMetaDataId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The name says soft delete. This gateway only forwards the id.
            pickupListService.SoftDeleteRelationshipMetaData(relationshipMetaDataId);
        }

        /// <summary>
        /// Gets the relationship meta data details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="sourceId">The source id.</param>
        /// <returns></returns>
        public static RelationshipMetaData GetRelationshipMetaDataDetails(string tenantId, string sourceId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // This overload looks up by tenant and source id. The single-string overload below
            // looks up by metadata id.
            return pickupListService.GetRelationshipMetaDataDetails(tenantId, sourceId);
        }

        /// <summary>
        /// Gets the relationship meta data details.
        /// </summary>
        /// <param name="relationshipMetaDataId">The relationship meta data id.</param>
        /// <returns></returns>
        public static RelationshipMetaData GetRelationshipMetaDataDetails(string relationshipMetaDataId)
        {

            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The single-id overload passes no tenant argument.
            return pickupListService.GetRelationshipMetaDataDetails(relationshipMetaDataId);
        }

        /// <summary>
        /// Copies the list from parent tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static int CopyAllPickupListsFromParent(string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // The int returned is the service's result and is passed back unchanged.
            return pickupListService.CopyAllPickupListsFromParent(tenantId);
        }

        /// <summary>
        /// Copies the pickup list from parent.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static int CopyPickupList(string pickupListId, string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This copies one list, where CopyAllPickupListsFromParent copies all. Both return an
            // int from the service.
            return pickupListService.CopyPickupList(pickupListId, tenantId);
        }

        /// <summary>
        /// Gets all pick up list.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static List<PickupList> GetAllPickupLists(string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This call is keyed by tenant id. GetPickupLists is keyed by tenant code.
            return pickupListService.GetAllPickupLists(tenantId);
        }

        /// <summary>
        /// Activates the pickup list.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        public static void ActivatePickupList(string pickupListId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // This is the counterpart of DeactivatePickupList and takes only the list id.
            pickupListService.ActivatePickupList(pickupListId);
        }

        /// <summary>
        /// Activates the pick up list value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pick up list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void ActivatePickupListValue(string pickupListValueId, string pickupListId, string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // Argument order matches DeactivatePickupListValue: value id, list id, tenant.
            pickupListService.ActivatePickupListValue(pickupListValueId, pickupListId, tenantId);
        }

        /// <summary>
        /// Gets the all pick up list values either active or inactive.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static List<PickupListValue> GetAllPickupListValues(string pickupListId, string tenantId)
        {

            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // Per the summary, this returns active and inactive values alike.
            return pickupListService.GetAllPickupListValues(pickupListId, tenantId);
        }

        /// <summary>
        /// Gets the pick up lists with its item.
        /// </summary>
        /// <param name="pickupListIds">The pickup list ids</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, List<PickupListValue>> GetAllPickupListValues(string[] pickupListIds, string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
            // The batch overload returns values grouped in a dictionary keyed by string.
            return pickupListService.GetAllPickupListValues(pickupListIds, tenantId);
        }

        /// <summary>
        /// Gets the own relationship meta data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static List<RelationshipMetaData> GetOwnRelationshipMetaData(string tenantId)
        {
            IPickupListService pickupListService = (IPickupListService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPickupListService));

            // The signature matches GetRelationshipMetaData(string), but this goes to a different
            // service method.
            return pickupListService.GetOwnRelationshipMetaData(tenantId);
        }
    }
}
