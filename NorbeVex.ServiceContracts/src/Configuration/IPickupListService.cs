using NorbeVex.Model.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
namespace NorbeVex.ServiceContracts.Configuration
{
    /// <summary>
    /// Definitions of the PickupList service
    /// </summary>
    [ServiceContract]
    public interface IPickupListService
    {
        /// <summary>
        /// Gets the pickup lists.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPickupLists/{tenantCode}")]
        List<PickupList> GetPickupLists(string tenantCode);

        /// <summary>
        /// Gets the PickupList details.
        /// </summary>
        /// <param name="pickupListId">The PickupList id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPickupListDetails/{pickupListId}")]
        PickupList GetPickupListDetails(string pickupListId);

        /// <summary>
        /// Gets the PickupList details.
        /// </summary>
        /// <param name="pickupListIds">The PickupList ids.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetPickupListDetailsForPickupLists")]
        Dictionary<string, PickupList> GetPickupListDetails(string[] pickupListIds);


        /// <summary>
        /// Gets the PickupList details.
        /// </summary>
        /// <param name="pickupListName">Name of the PickupList.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPickupListDetailsByName/{pickupListName}/{tenantId}")]
        PickupList GetPickupListDetailsByName(string pickupListName, string tenantId);


        /// <summary>
        /// Adds the pickup list.
        /// </summary>
        /// <param name="pickupList">The pickup list.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddPickupList", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddPickupList(PickupList pickupList);

        /// <summary>
        /// Updates the pickup list.
        /// </summary>
        /// <param name="pickupList">The pickup list.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdatePickupList", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdatePickupList(PickupList pickupList);
        /// <summary>
        /// Deactivates the pickup list.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeactivatePickupList", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeactivatePickupList(string pickupListId);

        /// <summary>
        /// Gets the PickupList values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPickupListValues/{pickupListId}/{tenantCode}")]
        List<PickupListValue> GetPickupListValues(string pickupListId, string tenantCode);

        /// <summary>
        /// Gets the PickupList value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetPickupListValue")]
        [WebGet(UriTemplate = "/GetPickupListValue/{pickupListValueId}/{pickupListId}")]
        PickupListValue GetPickupListValue(string pickupListValueId, string pickupListId);

        /// <summary>
        /// Gets the PickupList value.
        /// </summary>
        /// <param name="pickupListValueItemId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetPickupListValueByTenantCode")]
        [WebGet(UriTemplate = "/GetPickupListValueByTenantCode/{pickupListValueItemId}/{pickupListId}/{tenantCode}")]
        PickupListValue GetPickupListValue(string pickupListValueItemId, string pickupListId, string tenantCode);

        /// <summary>
        /// Adds the pickup list value.
        /// </summary>
        /// <param name="pickupListValue">The pickup list value.</param>
        /// <returns></returns>
        [OperationContract(Name = "AddPickupListValue")]
        [WebInvoke(Method = "POST", UriTemplate = "/AddPickupListValue", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddPickupListValue(PickupListValue pickupListValue);

        /// <summary>
        /// Adds the pickup list value.
        /// </summary>
        /// <param name="lstPickupListValues">The PickupListValue collections.</param>
        /// <returns></returns>
        [OperationContract(Name = "AddPickupListValues")]
        [WebInvoke(Method = "POST", UriTemplate = "/AddPickupListValues", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool AddPickupListValue(List<PickupListValue> lstPickupListValues);

        /// <summary>
        /// Updates the pickup list value.
        /// </summary>
        /// <param name="pickupListValue">The pickup list value.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdatePickupListValue", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdatePickupListValue(PickupListValue pickupListValue);
        /// <summary>
        /// Deactivates the pickup list value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantCode">The tenant code.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeactivatePickupListValue", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeactivatePickupListValue(string pickupListValueId, string pickupListId, string tenantCode);

        /// <summary>
        /// Deactivates the pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeactivatePickupListValues", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeactivatePickupListValues(string pickupListId, string tenantId);


        /// <summary>
        /// Gets the relationship meta data.
        /// </summary>
        /// <param name="filterPickupListId">The Filter PicklistId of Relation.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetRelationshipMetaDataByTenantIdAndRelation")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetRelationshipMetaDataByTenantIdAndRelation", BodyStyle = WebMessageBodyStyle.Wrapped)]
        List<RelationshipMetaData> GetRelationshipMetaData(string filterPickupListId, string tenantId, Relation relation, string pickupListId);

        /// <summary>
        /// Gets the relationship meta data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetRelationshipMetaDataByTenantId")]
        [WebGet(UriTemplate = "/GetRelationshipMetaData/{tenantId}")]
        List<RelationshipMetaData> GetRelationshipMetaData(string tenantId);

        /// <summary>
        /// Gets the parent pickup list value details.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="pickupListValueId">The PickupListValue id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetParentPickupListValueDetails/{pickupListId}/{pickupListValueId}/{tenantId}")]
        PickupListValue GetParentPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId);

        /// <summary>
        /// Gets the child pickup list value details.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="pickupListValueId">The PickupListValue id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetChildPickupListValueDetails/{pickupListId}/{pickupListValueId}/{tenantId}")]
        PickupListValue GetChildPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId);

        /// <summary>
        /// Filters the parent pickup list.
        /// </summary>
        /// <param name="childPickupListId">The child pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/FilterParentPickupList", BodyStyle = WebMessageBodyStyle.Wrapped)]
        PickupListValue FilterParentPickupList(string childPickupListId, string tenantId, PickupListFilter filter);

        /// <summary>
        /// Filters the child pickup list.
        /// </summary>
        /// <param name="parentPickupListId">The parent pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/FilterChildPickupList", BodyStyle = WebMessageBodyStyle.Wrapped)]
        PickupListValue FilterChildPickupList(string parentPickupListId, string tenantId, PickupListFilter filter);


        /// <summary>
        /// Adds the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMapping">The pickup list value mapping.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method="POST",UriTemplate="/AddPickupListValueMapping")]
        string AddPickupListValueMapping(PickupListValueMapping pickupListValueMapping);

        /// <summary>
        /// Updates the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMapping">The pickup list value mapping.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdatePickupListValueMapping")]
        void UpdatePickupListValueMapping(PickupListValueMapping pickupListValueMapping);

        /// <summary>
        /// Saves the pickup list value mapping.
        /// </summary>
        /// <param name="pickupListValueMappingList">The pickup list value mapping list.</param>
        [OperationContract]
        [WebInvoke(Method="POST",UriTemplate="/SavePickupListValueMapping")]
        void SavePickupListValueMapping(List<PickupListValueMapping> pickupListValueMappingList);

        /// <summary>
        /// Adds the relationship meta data.
        /// </summary>
        /// <param name="relationshipMetaData">The relationship meta data.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddRelationshipMetaData")]
        string AddRelationshipMetaData(RelationshipMetaData relationshipMetaData);

        /// <summary>
        /// Updates the relationship meta data.
        /// </summary>
        /// <param name="relationshipMetaData">The relationship meta data.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateRelationshipMetaData")]
        void UpdateRelationshipMetaData(RelationshipMetaData relationshipMetaData);

        /// <summary>
        /// Takes the relationship metadata id as the whole request body, because no BodyStyle is
        /// set and WebInvoke then defaults to Bare. Unlike the wrapped POST operations in this
        /// contract, the client sends only the id value, not an object with a named
        /// relationshipMetaDataId member. A bare body can carry only one parameter, so adding a
        /// second parameter also needs a switch to Wrapped.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SoftDeleteRelationshipMetaData")]
        void SoftDeleteRelationshipMetaData(string relationshipMetaDataId);

        /// <summary>
        /// Gets the relationship meta data details.
        /// </summary>
        /// <param name="relationshipMetaDataId">The RelationshipMetaDataId.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetRelationshipMetaDataDetailsById")]
        [WebGet(UriTemplate = "/GetRelationshipMetaDataDetailsById/{relationshipMetaDataId}")]
        RelationshipMetaData GetRelationshipMetaDataDetails(string relationshipMetaDataId);

        /// <summary>
        /// Gets the relationship meta data details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="sourceId">The source id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetRelationshipMetaDataDetails/{tenantId}/{sourceId}")]
        RelationshipMetaData GetRelationshipMetaDataDetails(string tenantId, string sourceId);

        /// <summary>
        /// Copy all pickuplists from parent tenant to the given tenant
        /// </summary>
        /// <param name="tenantId">The tenant id to which all pickuplist and relationshipmetadata configurations are to be copied</param>
        /// <returns>0 for fail and 1 for success</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CopyAllPickupListsFromParent")]
        int CopyAllPickupListsFromParent(string tenantId);

        /// <summary>
        /// Copies the pickup list.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CopyPickupList", BodyStyle = WebMessageBodyStyle.Wrapped)]
        int CopyPickupList(string pickupListId, string tenantId);

        /// <summary>
        /// Gets all the pickup lists.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllPickupLists/{tenantId}")]
        List<PickupList> GetAllPickupLists(string tenantId);

        /// <summary>
        /// Activates the pickup list.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ActivatePickupList")]
        void ActivatePickupList(string pickupListId);

        /// <summary>
        /// Activates the pickup list value.
        /// </summary>
        /// <param name="pickupListValueId">The pickup list value id.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ActivatePickupListValue", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void ActivatePickupListValue(string pickupListValueId, string pickupListId, string tenantId);

        /// <summary>
        /// Gets the pickup list values.
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllPickupListValues/{pickupListId}/{tenantId}")]
        List<PickupListValue> GetAllPickupListValues(string pickupListId, string tenantId);

        /// <summary>
        /// Gets the pickup list values.
        /// </summary>
        /// <param name="pickupListIds">The pickup list ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetAllPickupListValuesForPickupLists")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetAllPickupListValuesForPickupLists", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, List<PickupListValue>> GetAllPickupListValues(string[] pickupListIds, string tenantId);

        /// <summary>
        /// Gets the own tenant relationship meta data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetOwnRelationshipMetaData/{tenantId}")]
        List<RelationshipMetaData> GetOwnRelationshipMetaData(string tenantId);
    }
}
