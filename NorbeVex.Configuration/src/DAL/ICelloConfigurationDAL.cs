using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.ViewManagement;
using System.Collections.Generic;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.Configuration.DAL
{
    interface ICelloConfigurationDAL
    {
        /// <summary>
        /// Outer key is the entity name, inner key the field name, letting one call cover several
        /// entities.
        /// </summary>
        Dictionary<string, Dictionary<string, EntityFieldMetaData>> GetBaseFieldsForEntities(string[] entityNames);

        /// <summary>Get All modules</summary>
        /// <description>
        /// This routine is used for Get All modules
        /// </description>
        /// <returns>A Dictionary of modules</returns>
        Dictionary<string, Module> GetAllModules();

        /// <summary>Get Feature by Module Id.</summary>
        /// <description>
        /// This routine is used for Get Feature by Module Id.
        /// </description>
        /// <param name="moduleId">The module id</param>
        /// <returns>A Nested Dictionary of features</returns>
        Dictionary<string, Dictionary<string, Feature>> GetFeatureByModuleIds(string[] moduleId);

        /// <summary>
        /// Get Privilege by Feature Ids.
        /// </summary>
        /// <description>
        /// This routine is used for Get Privilege by Feature Ids.
        /// </description>
        /// <param name="featureIds">The feature ids</param>
        /// <returns>A Dictionary of privileges</returns>
        Dictionary<string, Privilege> GetPrivilegeDetailsByFeatureIds(string[] featureIds);

        /// <summary>Get DataViews</summary>
        /// <description>
        /// This routine is used for Get DataViews
        /// </description>
        /// <returns>A List of DataViews</returns>
        List<DataView> GetDataViews(List<string> featureCodes);

        /// <summary>
        /// Keyed lookup of every data view, unlike GetDataViews, which filters by feature code and
        /// returns a list.
        /// </summary>
        Dictionary<string, DataView> GetAllDataViews();

        /// <summary>
        /// Returns metadata for all entities without a feature filter.
        /// </summary>
        Dictionary<string, EntityMetaData> GetAllEntityMetaData();

        /// <summary>
        /// Overload limits the result to entities tied to the given feature ids.
        /// </summary>
        Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds);

        /// <summary>Get Base Fields</summary>
        /// <description>
        /// This routine is used for Get Base Fields
        /// </description>
        /// <param name="entityName">The entity name</param>
        /// <returns></returns>
        Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName);

        /// <summary>Get data view field default values</summary>
        /// <description>
        /// This routine is used for Get data view field default values
        /// </description>
        /// <param name="dataViewId">The data view id</param>
        /// <returns></returns>
        Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(int dataViewId);

        /// <summary>Get Usage By module id</summary>
        /// <description>
        /// This method is used to get Usage by module id
        /// </description>
        /// <param name="moduleIds">The module Ids.</param>
        /// <returns>A Nested Dictionary of Usages</returns>
        Dictionary<string, Dictionary<string, Usage>> GetUsageByModuleIds(string[] moduleIds);
    }
}
