using System.Collections.Generic;
using System.Data.SqlClient;
using NorbeVex.Library;
using NorbeVex.Model.Configuration;

namespace NorbeVex.DAL.Configuration
{
    /// <summary>
    /// Contract for pick lists, their values, and parent-child value mappings described by
    /// relationship metadata. Removal is done by deactivate and activate methods and by
    /// SoftDeleteRelationshipMetaData, while the separate GetAll methods sit beside the
    /// tenant-scoped GetPickupLists and GetPickupListValues. The Add and Update methods return the
    /// generated or updated key as a string. The duplicate checks take the whole PickupList or
    /// PickupListValue object, so every field they compare must be filled in before the call.
    /// </summary>
    public interface IPickupListDAL
    {
        #region Pickuplist and Pickuplist value

        /// <summary>
        /// To get Pickup Lists
        /// </summary>
        /// <param name="tenantCode">tenantCode</param>
        /// <returns>Pickup Lists</returns>
        List<PickupList> GetPickupLists(string tenantCode);

        /// <summary>
        /// To get Pickuplist details
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        /// <returns>Pickuplist details based on pickupListId</returns>
        PickupList GetPickupListDetails(string pickupListId);

        /// <summary>
        /// To Get PickupList Details for the specified pickup list ids.
        /// </summary>
        /// <param name="pickupListIds">Pickup List Ids</param>
        /// <returns>Pickup List of Dictionary</returns>
        Dictionary<string, PickupList> GetPickupListDetails(string[] pickupListIds);

        /// <summary>
        /// To Add PickupList
        /// </summary>
        /// <param name="pickupList">PickupList</param>
        /// <returns>Returns Listkey</returns>
        string AddPickupList(PickupList pickupList);

        /// <summary>
        /// To Update PickupList
        /// </summary>
        /// <param name="pickupList">PickupList</param>
        string UpdatePickupList(PickupList pickupList);

        /// <summary>
        /// To Deactivate PickupList
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        void DeactivatePickupList(string pickupListId);

        /// <summary>
        /// To get Pickuplist value Details(List)
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        /// <param name="tenantCode">tenantCode</param>
        /// <returns>List of pickuplist value details</returns>
        List<PickupListValue> GetPickupListValues(string pickupListId, string tenantCode);

        /// <summary>
        /// To get PickupListValue
        /// </summary>
        /// <param name="pickupListValueId">pickupListValueId</param>
        /// <param name="pickupListId">pickupListId</param>
        /// <returns>Pickuplist value details based on the pickupListValueId and pickupListId</returns>
        PickupListValue GetPickupListValue(string pickupListValueId, string pickupListId);

        /// <summary>
        /// To get PickupListValue
        /// </summary>
        /// <param name="pickupListValueItemId">pickupListValueItemId</param>
        /// <param name="pickupListId">pickupListId</param>
        /// <param name="tenantCode">tenantCode</param>
        /// <returns>Pickuplist value details</returns>
        PickupListValue GetPickupListValue(string pickupListValueItemId, string pickupListId, string tenantCode);

        /// <summary>
        /// To Add PickupListValue
        /// </summary>
        /// <param name="pickupListValue">pickupListValue</param>
        /// <returns>Returns Key</returns>
        string AddPickUpListValue(PickupListValue pickupListValue);

        /// <summary>
        /// To Update PickupListValue
        /// </summary>
        /// <param name="pickupListValue">pickupListValue</param>
        /// <returns>ListValueKey</returns>
        string UpdatePickupListValue(PickupListValue pickupListValue);

        /// <summary>
        /// To Deactivate PickupListValue
        /// </summary>
        /// <param name="pickupListValueId">pickupListValueId</param>
        /// <param name="pickupListId">pickupListId</param>
        void DeactivatePickupListValue(string pickupListValueId, string pickupListId);

        /// <summary>
        /// To check the Duplicate PickupList Name
        /// </summary>
        /// <param name="pickupList">pickupList</param>
        /// <returns>if duplicate entry found return true else false</returns>
        bool CheckPickupListDuplicateName(PickupList pickupList);

        /// <summary>
        /// To check duplicate PickupListValue
        /// </summary>
        /// <param name="pickupListValue">pickupListValue</param>
        /// <returns>if duplicate entry found return true else false</returns>
        bool CheckPickupListValueDuplicateValue(PickupListValue pickupListValue);

        /// <summary>
        /// To check duplicate PickupListValue Name
        /// </summary>
        /// <param name="pickupListValue">pickupListValue</param>
        /// <returns>if duplicate entry found return true else false</returns>
        bool CheckPickupListValueDuplicateName(PickupListValue pickupListValue);
        #endregion Pickuplist and Pickuplist value

        #region PickupList and PickupListValue Mapping

        /// <summary>
        /// To get RelationshipMetaData
        /// </summary>
        /// <param name="filterPickupListId">filterPickupListId</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="relation">relation</param>
        /// <param name="pickupListId">pickupListId</param>
        /// <returns>RelationshipMetaData</returns>
        List<RelationshipMetaData> GetRelationshipMetaData(string filterPickupListId, string tenantId, Relation relation, string pickupListId);

        /// <summary>
        /// To Get ParentPickupListValueDetails
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        /// <param name="pickupListValueId">pickupListValueId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>ParentPickupListValueDetails</returns>
        PickupListValue GetParentPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId);

        /// <summary>
        /// To Get ChildPickupListValueDetails
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        /// <param name="pickupListValueId">pickupListValueId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>ChildPickupListValueDetails</returns>
        PickupListValue GetChildPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId);

        /// <summary>
        /// To Filter ParentPickupList
        /// </summary>
        /// <param name="childPickupListId">childPickupListId</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="filter">filter</param>
        /// <returns>ParentPickupList</returns>
        PickupListValue FilterParentPickupList(string childPickupListId, string tenantId, PickupListFilter filter);

        /// <summary>
        /// To Filter ChildPickupList
        /// </summary>
        /// <param name="parentPickupListId">parentPickupListId</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="filter">filter</param>
        /// <returns>ChildPickupList</returns>
        PickupListValue FilterChildPickupList(string parentPickupListId, string tenantId, PickupListFilter filter);

        /// <summary>
        /// To add PickupListvalueMapping
        /// </summary>
        /// <param name="pickupListValueMapping">pickupListValueMapping</param>
        /// <returns>Generated Id</returns>
        string AddPickupListValueMapping(PickupListValueMapping pickupListValueMapping);

        /// <summary>
        /// To update PickupListValueMapping
        /// </summary>
        /// <param name="pickupListValueMapping">pickupListValueMapping</param>
        void UpdatePickupListValueMapping(PickupListValueMapping pickupListValueMapping);

        /// <summary>
        /// To save PickupListValueMapping
        /// </summary>
        /// <param name="pickupListValueMappingList">pickupListValueMappingList</param>
        void SavePickupListValueMapping(List<PickupListValueMapping> pickupListValueMappingList);

        /// <summary>
        /// To add RelationshipMetaData
        /// </summary>
        /// <param name="relationshipMetaData">relationshipMetaData</param>
        /// <returns>Relationship Meta Data</returns>
        string AddRelationshipMetaData(RelationshipMetaData relationshipMetaData);

        /// <summary>
        /// To update RelationshipMetaData
        /// </summary>
        /// <param name="relationshipMetaData">relationshipMetaData</param>
        void UpdateRelationshipMetaData(RelationshipMetaData relationshipMetaData);

        /// <summary>
        /// To Soft delete to RelationshipMetaData
        /// </summary>
        /// <param name="relationshipMetaDataId">relationshipMetaDataId</param>
        void SoftDeleteRelationshipMetaData(string relationshipMetaDataId);

        /// <summary>
        /// To Get RelationshipMetaData
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <returns>RelationshipMetaData</returns>
        List<RelationshipMetaData> GetRelationshipMetaData(string tenantId);

        /// <summary>
        /// To get the RelationshipMetaData
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="sourceId">sourceId</param>
        /// <returns>RelationshipMetaData</returns>
        RelationshipMetaData GetRelationshipMetaData(string tenantId, string sourceId);

        /// <summary>
        /// To get RelationshipMetaData Details
        /// </summary>
        /// <param name="relationshipMetaDataId">relationshipMetaDataId</param>
        /// <returns>RelationshipMetaData Details</returns>
        RelationshipMetaData GetRelationshipMetaDataDetails(string relationshipMetaDataId);

        /// <summary>
        /// To get duplicate RelationshipMetaData
        /// </summary>
        /// <param name="relationshipMetaData">relationshipMetaData</param>
        /// <returns>boolean value</returns>
        bool CheckDuplicateRelationshipMetaData(RelationshipMetaData relationshipMetaData);
        #endregion PickupList and PickupListValue Mapping

        #region TenantHierarchy


        /// <summary>
        /// To get PickupList Details By Name
        /// </summary>
        /// <param name="pickupListName">pickupListName</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>PickupList Details By Name</returns>
        PickupList GetPickupListDetailsByName(string pickupListName, string tenantId);

        /// <summary>
        /// To get DeactivatePickupListValues
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        void DeactivatePickupListValues(string pickupListId);

        /// <summary>
        /// To get AllPickupLists
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <returns>AllPickupLists</returns>
        List<PickupList> GetAllPickupLists(string tenantId);

        /// <summary>
        /// To Activate PickupList 
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        void ActivatePickupList(string pickupListId);

        /// <summary>
        /// To Activate PickupListValues
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        void ActivatePickupListValues(string pickupListId);

        /// <summary>
        /// To Activate PickupListValue
        /// </summary>
        /// <param name="pickupListValueId">pickupListValueId</param>
        /// <param name="pickupListId">pickupListId</param>
        /// <param name="tenantId">tenantId</param>
        void ActivatePickupListValue(string pickupListValueId, string pickupListId, string tenantId);

        /// <summary>
        /// To get AllPickupListValues
        /// </summary>
        /// <param name="pickupListId">pickupListId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>AllPickupListValues</returns>
        List<PickupListValue> GetAllPickupListValues(string pickupListId, string tenantId);

        /// <summary>
        /// Gets all pickup list values.
        /// </summary>
        /// <param name="pickupListIds">The pickup list ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Pickup List VAlues</returns>
        Dictionary<string, List<PickupListValue>> GetAllPickupListValues(string[] pickupListIds, string tenantId);

        /// <summary>
        /// To copy CopyRelationShipMetaData
        /// </summary>
        /// <param name="parentRelationShipMetadata">parentRelationShipMetadata</param>
        /// <param name="childTenantId">childTenantId</param>
        /// <returns>CopyRelationShipMetaData</returns>
        RelationshipMetaData CopyRelationShipMetaData(RelationshipMetaData parentRelationShipMetadata, string childTenantId);

        #endregion TenantHierarchy
    }
}
