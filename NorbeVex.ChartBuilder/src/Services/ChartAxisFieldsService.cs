using NorbeVex.ChartBuilder.DAL;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.Library;
using NorbeVex.ChartBuilder.ServiceContracts;
using NorbeVex.Library.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace NorbeVex.ChartBuilder.Services
{
    /// <summary>
    /// This Class is used to do crud operation of chart axis fields
    /// </summary>
   public class ChartAxisFieldService: IChartAxisFieldService
    {
        /// <summary>
        /// This method adds an chart axis fields.
        /// </summary>
        /// <returns>
        /// Returns the Axis Id
        /// </returns>
        /// <param name="chartAxisFields">The Chart Axis Fields entity</param>
        public string AddChartAxisFields(ChartAxisFields chartAxisFields)
        {
            // The null check on the entity has to come before the property checks; reading
            // AxisName from a null entity would throw NullReferenceException instead of a Guard
            // error.
            Guard.Null("chartAxisFields", chartAxisFields, false);
            Guard.NullOrEmpty("chartAxisFields.AxisName", chartAxisFields.AxisName, true);
            Guard.NullOrEmpty("chartAxisFields.FieldName", chartAxisFields.FieldName, true);
            Guard.NullOrEmpty("chartAxisFields.Title", chartAxisFields.Title, true);
            try
            {
                // The data access implementation is resolved through the factory on every call,
                // never cached in this class.
                IChartAxisFieldsDAL chartAxisFieldsDal =
                    (IChartAxisFieldsDAL)
                    DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL));
                return chartAxisFieldsDal.AddChartAxisFields(chartAxisFields);

            }
            catch (DbException ex)
            {
                // ChartId is not checked by the guards above, so this message can name an empty or
                // null chart. Only DbException is wrapped; other failures, such as a failed cast
                // of the factory result, propagate unchanged.
                throw new ChartBuilderException(string.Format("Exception Occured while adding the chart axis fields for the chart {0}",
                    chartAxisFields.ChartId), ex);
            }
        }
        /// <summary>
        /// This method gets an chart axis fields corresponding to given chart id.
        /// </summary>
        /// <returns>
        /// Returns  the Chart Axis fields list
        /// </returns>
        /// <param name="chartId">The chart id</param>
        public Dictionary<string, ChartAxisFields> GetChartAxisFieldsForChart(string chartId)
        {
            Guard.NullOrEmpty("chartId", chartId);

            try
            {
                IChartAxisFieldsDAL chartAxisFieldsDal =
                    (IChartAxisFieldsDAL)
                    DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL));
                return chartAxisFieldsDal.GetChartAxisFieldsForChart(chartId);

            }
            catch (DbException ex)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while fetching the chart axis fields for the chart {0}", chartId), ex);
            }
        }

        /// <summary>
        /// This method gets an chart axis fields corresponding to given array of chart ids.
        /// </summary>
        /// <returns>
        /// Returns  the Chart Axis fields list
        /// </returns>
        /// <param name="chartIds">The chart id array</param>
        public Dictionary<string, Dictionary<string, ChartAxisFields>> GetChartAxisFieldsForCharts(string[] chartIds)
        {
            // Only a null or zero-length array is rejected here. Null or empty ids inside the
            // array are passed on to the data access layer unchecked.
            if (chartIds == null || chartIds.Length < 1)
            {
                throw new ArgumentException(string.Format("The Chart Ids cannot be null or empty"), "chartIds");
            }
            try
            {
                IChartAxisFieldsDAL chartAxisFieldsDal =
                    (IChartAxisFieldsDAL)
                    DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL));
                return chartAxisFieldsDal.GetChartAxisFieldsForCharts(chartIds);

            }
            catch (DbException ex)
            {
                throw new ChartBuilderException(
                    string.Format("Exception Occured while fetching the chart axis fields for the charts {0} ", string.Join(",", chartIds)), ex);
            }
        }

        /// <summary>
        /// This method updates an chart axis fields.
        /// </summary>
        /// <param name="chartAxisFields">The Chart axis fields entity</param>
        public void UpdateChartAxisFields(ChartAxisFields chartAxisFields)
        {
            Guard.Null("chartAxisFields", chartAxisFields, false);
            Guard.NullOrEmpty("chartAxisFields.AxisName", chartAxisFields.AxisName, true);
            Guard.NullOrEmpty("chartAxisFields.FieldName", chartAxisFields.FieldName, true);
            Guard.NullOrEmpty("chartAxisFields.Title", chartAxisFields.Title, true);

            try
            {
                IChartAxisFieldsDAL chartAxisFieldsDal =
                    (IChartAxisFieldsDAL)
                    DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL));

                chartAxisFieldsDal.UpdateChartAxisFields(chartAxisFields);
            }
            catch (DbException ex)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while updating the chart axis fields for the charts {0} ", chartAxisFields.AxisId), ex);
            }
            catch (ArgumentException ex)
            {
                // Only argument errors raised inside the try, by the factory or the data access
                // layer, are wrapped here. The Guard checks above run before the try, so their
                // exceptions reach the caller unwrapped.
                throw new ChartBuilderException(ex.Message, ex);
            }
        }

    }
}
