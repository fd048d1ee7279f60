/*
 * Defines the WCF service contract for reading and changing view metadata, data views and their
 * fields, global fields and default values. Most operations are also mapped to REST endpoints
 * through WebGet or WebInvoke, so they can be called over plain HTTP as well as through SOAP
 * bindings. Operations without those attributes can only be reached through non-web endpoints.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;

using NorbeVex.Model.ViewManagement;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Collections;

namespace NorbeVex.ServiceContracts.ViewManagement
{
    [ServiceContract]
    public interface IViewMetaDataService
    {
        /// <summary>
        /// CreateDataView, UpdateDataView and DeleteDataView carry no web attribute, so an HTTP
        /// client using the REST templates cannot reach them.
        /// </summary>
        [OperationContract]
        void CreateDataView(DataViewMetaData metaData);
        [OperationContract]
        void UpdateDataView(DataViewMetaData metaData);
        [OperationContract]
        void DeleteDataView(string dataViewId, string tenantId, string mainEntity);
        /// <summary>
        /// The {tenantIdentifier} segment in the template binds by name to the parameter of the
        /// same name, so renaming either side breaks the mapping.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetViewMetaData/{tenantIdentifier}")]
        ViewMetaData GetViewMetaData(string tenantIdentifier);
        /// <summary>
        /// The entity identifier comes from the query string, so a request that leaves it out binds
        /// null for that string parameter.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetDataViewMetaData/{tenantIdentifier}/{dataViewIdentifier}?entityIdentifier={entityIdentifier}")]
        DataViewMetaData GetDataViewMetaData(string tenantIdentifier,string dataViewIdentifier,string entityIdentifier);
        /// <summary>
        /// With the Wrapped body style, the POST body is one object whose members are named after
        /// the parameters, for example tenantId, fieldIdentifier, dataViewId and globalFieldID,
        /// rather than a single bare value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetDataViewFieldDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        DataViewFieldMetaData GetDataViewFieldDetails(string tenantId,string fieldIdentifier,string dataViewId, int globalFieldID);
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateDataViewField", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool UpdateDataViewField(DataViewFieldMetaData fieldMetaData, string tenantId, string dataViewId);
        [OperationContract]
        [WebGet(UriTemplate = "/GetDataViews/{tenantIdentifier}")]
        List<DataView> GetDataViews(string tenantIdentifier);
        [OperationContract]
        [WebGet(UriTemplate = "/GetGlobalFields/{tenantIdentifier}")]
        Dictionary<int, DataViewFieldMetaData> GetGlobalFields(string tenantIdentifier);
        /// <summary>
        /// UriTemplate path segments can only bind string parameters, so the integer field
        /// identifier has to travel in the query string, where it is converted from text.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetGlobalFieldProperties/{tenantIdentifier}?fieldIdentifier={fieldIdentifier}")]
        DataViewFieldMetaData GetGlobalFieldProperties(string tenantIdentifier, int fieldIdentifier);
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateGlobalField", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool UpdateGlobalField(DataViewFieldMetaData fieldMetaData, string tenantId);
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddExtendedField", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool AddExtendedField(DataViewFieldMetaData fieldMetaData,string dataViewID);
        [OperationContract]
        [WebGet(UriTemplate = "/GetDataView/{dataViewID}")]
        DataView GetDataView(string dataViewID);
        /// <summary>
        /// Like the create, update and delete operations above, this overload has no web mapping
        /// and is reachable only through non-web endpoints.
        /// </summary>
        [OperationContract]
        DataView GetDataViewByTenantId(string dataViewID,string tenantId);
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateFieldOrdinal", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool UpdateFieldOrdinal(string tenantId, string dataViewId, string entityId, ArrayList ids,string userId);
        [OperationContract]
        [WebGet(UriTemplate = "/GetDataViewFieldDefaultValues/{dataViewId}")]
        Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(string dataViewId);
        [OperationContract]
        [WebGet(UriTemplate = "/GetGlobalDefaultValues")]
        Dictionary<string, DataViewFieldMetaData> GetGlobalDefaultValues();
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteExtendedField", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool DeleteExtendedField(int fieldID, string tenantId, string dataViewId);
        /// <summary>
        /// No BodyStyle is given, so the default Bare style applies and the request body is the
        /// serialized ViewMetaData itself, unlike the wrapped POST operations above.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",UriTemplate = "/UpdateViewMetaData")]
        bool UpdateViewMetaData(ViewMetaData viewMetaData);
    }
   
}
