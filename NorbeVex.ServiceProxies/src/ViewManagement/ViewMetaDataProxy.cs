/*
 * Provides static entry points for creating, reading, updating and deleting data view metadata,
 * data view fields, global fields and extended fields. Each call forwards to the
 * IViewMetaDataService implementation that ServiceLocator.GetServiceImplementation returns, and
 * this class keeps no cached reference. Arguments and results pass through unchanged, and the
 * proxy adds no validation, so null or unknown identifiers reach the service as given.
 */
using System.Collections;
using System.Collections.Generic;
using NorbeVex.ServiceContracts.ViewManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Library;

namespace NorbeVex.ServiceProxies.ViewManagement
{
    public static class ViewMetaDataProxy
    {
        public static void CreateDataView(DataViewMetaData metaData)
        {
            ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).CreateDataView(metaData);
        }

        public static void UpdateDataView(DataViewMetaData metaData)
        {
            ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).UpdateDataView(metaData);
        }

        /// <summary>
        /// Deletion is scoped by tenant and main entity as well as by the view id, and all three
        /// are forwarded in that order.
        /// </summary>
        public static void DeleteDataView(string dataViewId, string tenantId, string mainEntity)
        {
            ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).DeleteDataView(dataViewId, tenantId,mainEntity);
        }

        public static ViewMetaData GetViewMetaData(string tenantIdentifier)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetViewMetaData(tenantIdentifier);
        }

        public static DataViewMetaData GetDataViewMetaData(string tenantIdentifier, string dataViewIdentifier, string entityIdentifier)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetDataViewMetaData(tenantIdentifier, dataViewIdentifier, entityIdentifier);
        }

        /// <summary>
        /// Identifies the field in two ways, by the string fieldIdentifier and by the int
        /// globalFieldID, and passes both; the proxy does not choose between them.
        /// </summary>
        public static DataViewFieldMetaData GetDataViewFieldDetails(string tenantIdentifier, string fieldIdentifier, string dataViewId, int globalFieldID)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetDataViewFieldDetails(tenantIdentifier, fieldIdentifier, dataViewId, globalFieldID);
        }


        public static bool UpdateDataViewField(DataViewFieldMetaData fieldMetaData, string tenantId, string dataViewId)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).UpdateDataViewField(fieldMetaData, tenantId, dataViewId);
        }

        public static List<DataView> GetDataViews(string tenantIdentifier)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetDataViews(tenantIdentifier);
        }

        /// <summary>
        /// Here the field identifier is an int, the same key type as the dictionary that
        /// GetGlobalFields returns.
        /// </summary>
        public static DataViewFieldMetaData GetGlobalFieldProperties(string tenantIdentifier, int fieldIdentifier)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetGlobalFieldProperties(tenantIdentifier, fieldIdentifier);
        }

        /// <summary>
        /// Global field updates take only a tenant id, whereas UpdateDataViewField also needs a
        /// data view id; both return the service's bool unchanged.
        /// </summary>
        public static bool UpdateGlobalField(DataViewFieldMetaData fieldMetaData, string tenantId)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).UpdateGlobalField(fieldMetaData, tenantId);
        }

        public static Dictionary<int, DataViewFieldMetaData> GetGlobalFields(string tenantIdentifier)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetGlobalFields(tenantIdentifier);
        }

        /// <summary>
        /// Receives no tenant id, only the data view id, unlike DeleteExtendedField, which takes
        /// both.
        /// </summary>
        public static bool AddExtendedField(DataViewFieldMetaData fieldMetaData, string dataViewID)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).AddExtendedField(fieldMetaData, dataViewID);
        }

        public static DataView GetDataView(string dataViewID)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetDataView(dataViewID);
        }

        /// <summary>
        /// The two-argument overload calls a differently named service method,
        /// GetDataViewByTenantId, while the one-argument form calls GetDataView.
        /// </summary>
        public static DataView GetDataView(string dataViewID, string tenantId)
        {
            return (((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetDataViewByTenantId(dataViewID, tenantId));
        }

        /// <summary>
        /// The ArrayList is untyped, so its element type is not enforced here; whatever the caller
        /// puts in reaches the service as is, along with the user id.
        /// </summary>
        public static void UpdateFieldOrdinal(string tenantId, string dataViewId, string entityId, ArrayList Ids, string userId)
        {
            ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).UpdateFieldOrdinal(tenantId, dataViewId, entityId, Ids, userId);
        }

        /// <summary>
        /// The result is keyed by string, unlike GetGlobalFields, whose keys are int.
        /// </summary>
        public static Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(string dataViewId)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).GetDataViewFieldDefaultValues(dataViewId);
        }

        public static bool UpdateViewMetaData(ViewMetaData viewMetaData)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).UpdateViewMetaData(viewMetaData);
        }

        public static bool DeleteExtendedField(int fieldID, string tenantId, string dataViewId)
        {
            return ((IViewMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IViewMetaDataService))).DeleteExtendedField(fieldID, tenantId, dataViewId);
        }
    }
}
