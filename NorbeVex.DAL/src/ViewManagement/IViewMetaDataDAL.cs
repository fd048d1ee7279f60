using System.Collections.Generic;
using NorbeVex.Model.ViewManagement;

namespace NorbeVex.DAL.ViewManagement
{
    /// <summary>
    /// View MetaData DAL
    /// </summary>
    public interface IViewMetaDataDAL
    {
        /// <summary>
        /// Gets the data view meta data.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant id.</param>
        /// <param name="dataViewIdentifier">The data view id.</param>
        /// <returns></returns>
        DataViewMetaData GetDataViewMetaData(string tenantIdentifier, string dataViewIdentifier);

        /// <summary>
        /// Gets the global fields.
        /// </summary>
        /// <param name="tenantIdentifier">Id of the tenant.</param>
        /// <returns></returns>
        Dictionary<int, DataViewFieldMetaData> GetGlobalFields(string tenantIdentifier);

        /// <summary>
        /// Gets the data view field details.
        /// </summary>
        /// <param name="tenantIdentifier">Id of the tenant.</param>
        /// <param name="fieldIdentifier">The field id.</param>
        /// <param name="dataViewId">The data view id.</param>
        /// <returns></returns>
        DataViewFieldMetaData GetDataViewFieldDetails(string tenantIdentifier, string fieldIdentifier, int dataViewId);

        /// <summary>
        /// Gets the data view fields.
        /// </summary>
        /// <param name="dataViewId">The data view id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, DataViewFieldMetaData> GetDataViewFields(int dataViewId, string tenantId);

        /// <summary>
        /// Updates the data view field.
        /// </summary>
        /// <param name="fieldMetaData">The field meta data.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dataViewId">The data view id.</param>
        void UpdateDataViewField(DataViewFieldMetaData fieldMetaData, string tenantId, int dataViewId);

        /// <summary>
        /// Gets the data views for the specified features
        /// </summary>
        /// <param name="featureCodes">The feature codes.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        List<DataView> GetDataViews(List<string> featureCodes, string tenantId);

        /// <summary>
        /// Gets the global field properties.
        /// </summary>
        /// <param name="tenantIdentifier">Id of the tenant.</param>
        /// <param name="fieldIdentifier">The field id.</param>
        /// <returns></returns>
        DataViewFieldMetaData GetGlobalFieldProperties(string tenantIdentifier, int fieldIdentifier);

        /// <summary>
        /// Updates the global field.
        /// </summary>
        /// <param name="fieldMetaData">The field meta data.</param>
        /// <param name="tenantId">The tenant id.</param>
        void UpdateGlobalField(DataViewFieldMetaData fieldMetaData, string tenantId);

        /// <summary>
        /// Adds the extended field.
        /// </summary>
        /// <param name="fieldMetaData">The field meta data.</param>
        /// <param name="dataViewId">The data view id.</param>
        void AddExtendedField(DataViewFieldMetaData fieldMetaData, int dataViewId);

        /// <summary>
        /// Gets the data view.
        /// </summary>
        /// <param name="dataViewId">The data view id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        DataView GetDataView(string dataViewId, string tenantId);

        /// <summary>
        /// Updates the data view fields.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dataviewId">The dataview id.</param>
        void UpdateDataViewFields(Dictionary<string, DataViewFieldMetaData> fields, string tenantId, int dataviewId);

        /// <summary>
        /// Gets the default values by datatype.
        /// </summary>
        /// <param name="dataViewId">The data view id.</param>
        /// <returns></returns>
        Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(int dataViewId);

        /// <summary>
        /// Gets the default values by datatype.
        /// </summary>
        /// <returns></returns>
        Dictionary<string, DataViewFieldMetaData> GetGlobalFieldDefaultValues();

        /// <summary>
        /// Deletes the column.
        /// </summary>
        /// <param name="fieldId">The field id.</param>
        void DeleteExtendedField(int fieldId);

        /// <summary>
        /// Saves the data view.
        /// </summary>
        /// <param name="metaData">The meta data.</param>
        string SaveDataView(DataViewMetaData metaData);

        /// <summary>
        /// Saves the data view feature.
        /// </summary>
        /// <param name="dataViewId">The data view id.</param>
        /// <param name="featureCode">Dataview mapping.</param>
        void SaveDataViewFeature(string dataViewId, string featureCode);

        /// <summary>
        /// Updates the data view.
        /// </summary>
        /// <param name="metaData">The meta data.</param>
        void UpdateDataView(DataViewMetaData metaData);

        /// <summary>
        /// Deletes the data view.
        /// </summary>
        /// <param name="dataViewId">The data view id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="mainEntity">The main entity.</param>
        void DeleteDataView(string dataViewId, string tenantId, string mainEntity);

        /// <summary>
        /// Deletes the data view field properties.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dataViewMetaData">The data view meta data.</param>
        void DeleteDataViewFieldProperties(string tenantId, DataViewMetaData dataViewMetaData);

        /// <summary>
        /// Deletes the data view fields.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dataViewMetaData">The data view meta data.</param>
        void DeleteDataViewFields(string tenantId, DataViewMetaData dataViewMetaData);

        /// <summary>
        /// Deletes the data view features.
        /// </summary>
        /// <param name="dataViewMetaData">The data view meta data.</param>
        void DeleteDataViewFeatures(DataViewMetaData dataViewMetaData);

        /// <summary>
        /// Check Duplicate name and Entity throws Error for virtual Entity Life Cycle
        /// </summary>
        /// <param name="metaData">The Dataview</param>
        bool CheckDataViewExist(DataViewMetaData metaData);

        /// <summary>
        /// Check Virtual Entity DataView has lie cycle or not
        /// </summary>
        /// <param name="dataViewId">Dataview Id</param>
        bool CheckVirtualEntityDataViewDependency(string dataViewId, string tenantId);

        /// <summary>
        /// to get the featurecode by entity id and tenant id
        /// </summary>
        /// <param name="EntityId"></param>
        /// <param name="TenantId"></param>
        /// <returns></returns>
        string GetFeatureCodeByTenantIdAndEntityId(string EntityId, string TenantId);
    }
}
