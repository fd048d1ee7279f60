/*
 * Loads every stored data view and its field defaults through the configuration data-access layer
 * and registers each in a DataViewConfigExpression under its string DataViewID. Configure only
 * delegates to ReadFromDB.
 */
using NorbeVex.Configuration.DAL;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.ViewManagement;
using System.Collections.Generic;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// DBCelloDataViewConfigurator
    /// </summary>
    public class DBCelloDataViewConfigurator : IDataViewConfigurator
    {
        /// <summary>
        /// ReadFromDB
        /// </summary>
        /// <param name="dataViewConfiguration">The data view configuration.</param>
        public void ReadFromDB(DataViewConfigExpression dataViewConfiguration)
        {
            Dictionary<string, DataViewFieldMetaData> availableFields = null;
            // The DAL implementation is resolved from the factory by interface type on each call.
            var celloConfigurationDAL = (ICelloConfigurationDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloConfigurationDAL));

            Dictionary<string, DataView> allDataViews = celloConfigurationDAL.GetAllDataViews();
            // A null or empty result adds no views.
            if (allDataViews != null && allDataViews.Count > 0)
            {
                foreach (DataView dataView in allDataViews.Values)
                {
                    DataViewMetaData metaData = new DataViewMetaData();
                    metaData.DataView = dataView;

                    // One further DAL query per view, keyed by its numeric ID, loads the field
                    // defaults.
                    availableFields = celloConfigurationDAL.GetDataViewFieldDefaultValues(dataView.ID);
                    metaData.AvailableFields = availableFields;

                    // DataViewName mirrors DataView.Name, the same pairing CelloDataView keeps
                    // when a name is set.
                    metaData.DataViewName = metaData.DataView.Name;
                    dataViewConfiguration.Views.Add(metaData.DataView.DataViewID, metaData);
                }
            }
        }

        /// <summary>
        /// Configure
        /// </summary>
        /// <param name="dataViewConfiguration">The data view configuration.</param>
        public void Configure(DataViewConfigExpression dataViewConfiguration)
        {
            this.ReadFromDB(dataViewConfiguration);
        }
    }
}
