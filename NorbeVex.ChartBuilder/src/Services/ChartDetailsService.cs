/*
 * Stores and reads charts for a tenant: it creates, reads, updates, deactivates and searches them,
 * and turns a saved query into a new chart with its own data source. Each public method checks its
 * arguments with Guard, most then check a chart privilege through IAccessControlService from
 * ServiceLocator, and all get DAL objects from DALImplementationFactory on each call, so the class
 * keeps no state of its own. Writes that touch several tables, and the single-chart read, run
 * inside a ReadCommitted TransactionScope, so chart rows, axis-field rows and property rows commit
 * or roll back together. Most methods rethrow a DbException wrapped in ChartBuilderException.
 * SaveQueryAsChart links the pieces: it flattens the chart options JSON, adds a data source, then
 * calls AddChartDetails inside the same ambient transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using NorbeVex.ChartBuilder.DAL;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.ChartBuilder.ServiceContracts;
using NorbeVex.ChartBuilder.ServiceContracts.Constants;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.ServiceProxies;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using Newtonsoft.Json;

namespace NorbeVex.ChartBuilder.Services
{
    /// <summary>
    /// Chart Details Service
    /// </summary>
    public class ChartDetailsService : IChartDetailsService
    {
        #region IChartDetailsService Members

        /// <summary>
        /// Checks the name of the duplicate chart.
        /// </summary>
        /// <param name="chartName">Name of the chart.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>True if chartname exists else false.</returns>
        public bool CheckDuplicateChartName(string chartName, string tenantId)
        {
            // Both arguments are required. No privilege check happens here, and the DAL's answer
            // is returned as is: true when the tenant already has a chart with this name.
            Guard.NullOrEmpty("chartName", chartName);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IChartDetailsDAL chartDetailsDAL;
                // A new DAL instance is requested from the factory on every call, and nothing is
                // cached on the service.
                chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));
                return chartDetailsDAL.CheckDuplicateChartName(chartName, tenantId);
            }
            catch (DbException dbException)
            {
                // Only database errors are wrapped. Anything else from the factory or DAL,
                // including an InvalidCastException from the cast above, propagates unchanged.
                throw new ChartBuilderException(string.Format("Exception Occured while Checking the duplicate chart name"), dbException);
            }
        }

        /// <summary>
        /// Adds the chart details.
        /// </summary>
        /// <param name="chartDetails">ChartDetails.</param>
        /// <returns>Newly Created chartId.</returns>
        public string AddChartDetails(ChartDetails chartDetails)
        {
            Guard.Null("chartDetails", chartDetails);
            Guard.NullOrEmpty("chartDetails.TenantId", chartDetails.TenantId, true);
            Guard.NullOrEmpty("chartDetails.QueryId", chartDetails.ChartSourceId, true);
            Guard.NullOrEmpty("chartDetails.ChartName", chartDetails.ChartName, true);

            IAccessControlService accessControl = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The AddChart privilege is checked before any database access, so an unauthorized
            // caller gets UnauthorizedAccessException and no DAL is created.
            if (!accessControl.CheckPrivilege(ChartPrivilegeConstants.AddChart))
            {
                throw new UnauthorizedAccessException("Permission to add a new chart is denied.");
            }

            IChartDetailsDAL chartDetailsDAL;
            chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));

            // The duplicate-name check runs outside the try and outside the transaction, so
            // DuplicateChartNameException reaches the caller unwrapped. The check and the later
            // insert are separate DAL calls.
            if (chartDetailsDAL.CheckDuplicateChartName(chartDetails.ChartName, chartDetails.TenantId))
            {
                throw new DuplicateChartNameException("The chart Name " + chartDetails.ChartName + " already exists");
            }

            try
            {
                string chartId;
                //Create Transaction Scope
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                // TransactionScopeOption.Required joins an ambient transaction if one exists. When
                // called from SaveQueryAsChart, these inserts become part of that method's
                // transaction and commit only when its outer scope completes.
                using (TransactionScope chartCreationTransactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    // The DAL returns the new chart's id. A null or empty id is treated as
                    // failure.
                    chartId = chartDetailsDAL.AddChartDetails(chartDetails);

                    if (String.IsNullOrEmpty(chartId))
                    {
                        // The DbException handler below does not catch this ArgumentException, so
                        // it propagates as is. Because Complete was never called, disposing the
                        // scope rolls back the chart row.
                        throw new ArgumentException("Exception While Adding Chart Details");
                    }

                    // Axis fields are optional on insert, and a null or empty collection leaves
                    // just the chart row. Each field is given the new chart id before its insert,
                    // so callers need not set ChartId themselves.
                    if (chartDetails.ChartsAxisFields != null && chartDetails.ChartsAxisFields.Count > 0)
                    {
                        IChartAxisFieldsDAL chartAxisFieldsDAL;
                        chartAxisFieldsDAL = (IChartAxisFieldsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL));

                        foreach (KeyValuePair<string, ChartAxisFields> chartAxisField in chartDetails.ChartsAxisFields)
                        {
                            // This changes the caller's ChartAxisFields objects, so after the
                            // method returns they carry the generated id.
                            chartAxisField.Value.ChartId = chartId;
                            chartAxisFieldsDAL.AddChartAxisFields(chartAxisField.Value);
                        }
                    }

                    // Complete is the last step in the using block. An exception before it leaves
                    // the scope uncompleted, so every insert made in it is rolled back.
                    chartCreationTransactionScope.Complete();
                }
                return chartId;
            }
            catch (DbException dbException)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while Adding the chart details"), dbException);
            }
        }

        /// <summary>
        /// Adds the chart properties.
        /// </summary>
        /// <param name="chartDetails">The chart details.</param>
        /// <param name="chartId">The chart identifier.</param>
        /// <param name="chartPropertiesDAL">The chart properties dal.</param>
        private static void AddChartProperties(ChartDetails chartDetails, string chartId, IChartPropertiesDAL chartPropertiesDAL)
        {
            // Every ChartsProperties entry gets chartId and is inserted. ChartsProperties must be
            // non-null because it is enumerated without a check.
            foreach (KeyValuePair<string, ChartPropertyValues> chartProperty in chartDetails.ChartsProperties)
            {
                chartProperty.Value.ChartId = chartId;
                chartPropertiesDAL.AddChartPropertyValues(chartProperty.Value);
            }
            if (chartDetails.OtherProperties != null)
            {
                // Each outer key is reused as the inner key, so from every section only the entry
                // whose key equals the section key gets the id and is inserted.
                foreach (KeyValuePair<string, Dictionary<string, ChartPropertyValues>> optionalProperties in chartDetails.OtherProperties)
                {
                    optionalProperties.Value[optionalProperties.Key].ChartId = chartId;
                    chartPropertiesDAL.AddChartPropertyValues(optionalProperties.Value[optionalProperties.Key]);
                }
            }
        }

        /// <summary>
        /// Deactivates the chart.
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        public void DeactivateChart(string chartId)
        {
            // The chart id is required. The tenant is not a parameter: the chart below is loaded
            // with UserIdentity.TenantID.
            Guard.NullOrEmpty("chartId", chartId);

            // Deactivation requires the DeleteChart privilege.
            if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege(ChartPrivilegeConstants.DeleteChart))
            {
                throw new UnauthorizedAccessException("Permission to delete chart is denied.");
            }

            try
            {
                IChartDetailsDAL chartDetailsDAL;
                chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));

                // GetChartDetails and GetChartsBySourceId each check ViewChart, so the caller also
                // needs that privilege. Both reads happen before this method opens its
                // transaction.
                ChartDetails chartDetails = GetChartDetails(chartId, UserIdentity.TenantID);
                // All charts that share this chart's data source are fetched to decide whether the
                // source is removed along with the chart.
                Dictionary<string, ChartDetails> charts = GetChartsBySourceId(chartDetails.ChartSourceId, chartDetails.TenantId);
                //Create Transaction Scope
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                using (TransactionScope chartDeactivationTransactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    // The data source is removed only when this chart is the sole chart on it and
                    // TableSourceProxy returns no table sources for it. Example: with charts A and
                    // B on one source, Count is 2, so deactivating A keeps the source. Once only B
                    // remains, deactivating B deletes the source if the lookup returns null or an
                    // empty map.
                    if (charts != null && charts.Count == 1 && charts.ContainsKey(chartDetails.ChartId))
                    {
                        Dictionary<string, IObjectSource> tableSources = TableSourceProxy.GetTableSourceByDataSource(chartDetails.ChartSourceId, chartDetails.TenantId);
                        if (tableSources == null || tableSources.Count < 1)
                        {
                            // The source is deleted before the chart row is deactivated, and both
                            // steps run inside the same scope.
                            DataSourceProxy.DeleteSource(chartDetails.ChartSourceId, chartDetails.TenantId);
                        }
                    }

                    // Every chart that passed the checks is deactivated, whether or not its data
                    // source was removed.
                    chartDetailsDAL.DeactivateChart(chartId);

                    chartDeactivationTransactionScope.Complete();
                }
            }
            catch (DbException dbException)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while Deactivating the chart details"), dbException);
            }
            catch (ArgumentException argumentException)
            {
                // An ArgumentException raised inside the try, from the nested service calls or the
                // proxies, is rewrapped in ChartBuilderException with its message kept. The Guard
                // and privilege checks above the try are outside this handler.
                throw new ChartBuilderException(argumentException.Message, argumentException);
            }
        }

        /// <summary>
        /// Fetches all the chart details available for the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Returns a collection of all chart details available for the tenant.</returns>
        public Dictionary<string, ChartDetails> GetAllCharts(string tenantId)
        {
            // The one-argument overload passes status true to the two-argument overload.
            return GetAllCharts(tenantId, true);
        }

        /// <summary>
        /// Fetches all the chart details available for the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="status">The status.</param>
        /// <returns>Returns a collection of all chart details available for the tenant.</returns>
        public Dictionary<string, ChartDetails> GetAllCharts(string tenantId, bool status)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            IAccessControlService accessControl = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The ViewChart privilege is checked before any DAL call.
            if (!accessControl.CheckPrivilege(ChartPrivilegeConstants.ViewChart))
            {
                throw new UnauthorizedAccessException("Permission to view all charts is denied.");
            }

            try
            {
                IChartDetailsDAL chartDetailsDAL;
                chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));

                // The DAL returns charts keyed by chart id. PopulateChartDetailsContents then
                // fills in axis fields and properties for all of them with two batched DAL calls
                // instead of one call per chart. Unlike GetChartDetails, these reads are not
                // wrapped in a TransactionScope.
                Dictionary<string, ChartDetails> allChartDetails = chartDetailsDAL.GetAllCharts(tenantId, status);
                PopulateChartDetailsContents(tenantId, allChartDetails);

                return allChartDetails;
            }
            catch (DbException dbException)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while fetching all the chart details"), dbException);
            }
        }

        /// <summary>
        /// Fetches all the chart details available for the tenant 
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Returns a collection of all chart details available for the tenant.</returns>
        public Dictionary<string, string> GetAllChartsList(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IChartDetailsDAL chartDetailsDAL;
                chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));

                // The DAL's string-to-string map is returned as is, without loading axis fields or
                // properties.
                return chartDetailsDAL.GetAllChartsList(tenantId);
            }
            catch (DbException dbException)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while fetching all the chart details"), dbException);
            }
        }

        /// <summary>
        /// Fetches chart details of the given chart id.
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Returns the details of a given chart.</returns>
        public ChartDetails GetChartDetails(string chartId, string tenantId)
        {
            Guard.NullOrEmpty("chartId", chartId);
            // Both ids are required, and the tenant id is passed to the property query as well as
            // the chart query.
            Guard.NullOrEmpty("tenantId", tenantId);

            IAccessControlService accessControl = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            if (!accessControl.CheckPrivilege(ChartPrivilegeConstants.ViewChart))
            {
                throw new UnauthorizedAccessException("Permission to view chart is denied.");
            }

            try
            {
                ChartDetails chartDetails = null;

                IChartDetailsDAL chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));
                IChartAxisFieldsDAL chartAxisFieldsDAL = (IChartAxisFieldsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL));
                IChartPropertiesDAL chartPropertiesDAL = (IChartPropertiesDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL));

                //Create Transaction Scope
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                // The three reads run in one ReadCommitted scope. The scope is completed on every
                // normal exit, including the early null return.
                using (TransactionScope chartFetchingTransactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    chartDetails = chartDetailsDAL.GetChartDetails(chartId, tenantId);
                    // A null result, or one with an empty ChartId, means the chart was not found.
                    // The method then returns null instead of throwing, so callers must test for
                    // null.
                    if (chartDetails == null || String.IsNullOrEmpty(chartDetails.ChartId))
                    {
                        chartFetchingTransactionScope.Complete();
                        return null;
                    }

                    Dictionary<string, ChartAxisFields> chartAxisFields = chartAxisFieldsDAL.GetChartAxisFieldsForChart(chartDetails.ChartId);
                    // Axis fields are assigned only when at least one entry comes back. Otherwise
                    // ChartsAxisFields stays as the DAL returned it.
                    if (chartAxisFields != null && chartAxisFields.Count > 0)
                    {
                        chartDetails.ChartsAxisFields = chartAxisFields;
                    }

                    // Properties come back grouped by section id, with one inner dictionary per
                    // section.
                    Dictionary<string, Dictionary<string, ChartPropertyValues>> chartProperties = chartPropertiesDAL.GetChartPropertyValues(chartDetails.ChartId, tenantId);
                    if (chartProperties != null && chartProperties.Count > 0)
                    {
                        // The Chart section is moved into ChartsProperties and removed from the
                        // map, and whatever remains becomes OtherProperties. Example: sections
                        // {Chart, Legend} give ChartsProperties = the Chart entries and
                        // OtherProperties = {Legend}. If only Chart comes back, OtherProperties
                        // becomes an empty map, not null.
                        if (chartProperties.ContainsKey(ChartSectionConstants.Chart))
                        {
                            chartDetails.ChartsProperties = chartProperties[ChartSectionConstants.Chart];
                            chartProperties.Remove(ChartSectionConstants.Chart);
                        }
                        chartDetails.OtherProperties = chartProperties;
                    }

                    chartFetchingTransactionScope.Complete();
                }
                return chartDetails;
            }
            catch (DbException dbException)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while Fetching the chart details"), dbException);
            }
        }

        /// <summary>
        /// Gets the additional contents.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="allChartDetails">All chart details.</param>
        private static void PopulateChartDetailsContents(string tenantId, Dictionary<string, ChartDetails> allChartDetails)
        {
            // A null map is left alone. An empty map still goes through both batched DAL calls,
            // with an empty key array.
            if (allChartDetails == null)
            {
                return;
            }

            // The keys of allChartDetails are the chart ids sent to both batch queries, and the
            // results are looked up by those same ids.
            Dictionary<string, Dictionary<string, ChartAxisFields>> chartAxisFields = ((IChartAxisFieldsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL))).GetChartAxisFieldsForCharts(allChartDetails.Keys.ToArray());
            Dictionary<string, Dictionary<string, Dictionary<string, ChartPropertyValues>>> chartProperties = ((IChartPropertiesDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL))).GetChartsProperties(allChartDetails.Keys.ToArray(), tenantId);

            foreach (var chartDetail in allChartDetails)
            {
                // Charts missing from the axis-field result keep whatever ChartsAxisFields the DAL
                // put on them.
                if (chartAxisFields != null && chartAxisFields.Count > 0 && chartAxisFields.ContainsKey(chartDetail.Key))
                {
                    chartDetail.Value.ChartsAxisFields = chartAxisFields[chartDetail.Key];
                }

                if (chartProperties != null && chartProperties.Count > 0 && chartProperties.ContainsKey(chartDetail.Key))
                {
                    // Each chart's property map is used in one of two ways. With no Chart section,
                    // the whole map becomes OtherProperties. With one, only that section goes to
                    // ChartsProperties and OtherProperties is not set here. Example: {Chart,
                    // Legend} sets ChartsProperties only, while {Legend} sets OtherProperties
                    // only.
                    if (!chartProperties[chartDetail.Key].ContainsKey(ChartSectionConstants.Chart))
                    {
                        chartDetail.Value.OtherProperties = chartProperties[chartDetail.Key];
                    }
                    else
                    {
                        chartDetail.Value.ChartsProperties = chartProperties[chartDetail.Key][ChartSectionConstants.Chart];
                    }
                }
            }
        }

        /// <summary>
        /// Updates the chart details.
        /// </summary>
        /// <param name="chartDetails">The chart details object.</param>
        public void UpdateChartDetails(ChartDetails chartDetails)
        {
            Guard.Null("chartDetails", chartDetails);
            // ChartSourceId and ChartName are required. TenantId and ChartId are not guarded here,
            // although the property delete further on uses both.
            Guard.NullOrEmpty("chartDetails.QueryId", chartDetails.ChartSourceId, true);
            Guard.NullOrEmpty("chartDetails.ChartName", chartDetails.ChartName, true);

            // Editing requires the EditChart privilege.
            if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege(ChartPrivilegeConstants.EditChart))
            {
                throw new UnauthorizedAccessException("Permission to update / edit chart is denied.");
            }

            // An update needs non-empty axis fields and non-empty chart properties. These
            // ArgumentExceptions are thrown before the try, so they reach the caller unwrapped.
            if (chartDetails.ChartsAxisFields == null || chartDetails.ChartsAxisFields.Count < 1)
            {
                throw new ArgumentException("The Chart Axis Fields cannot be null or empty");
            }

            if (chartDetails.ChartsProperties == null || chartDetails.ChartsProperties.Count < 1)
            {
                throw new ArgumentException("The chart properties cannt be null or empty");
            }

            try
            {
                //Create Transaction Scope
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                // The chart row, every axis field and the properties are written in one scope, so
                // a failure in any step rolls all of them back.
                using (TransactionScope chartEditTransactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    IChartDetailsDAL chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));
                    chartDetailsDAL.UpdateChartDetails(chartDetails);
                    
                    IChartAxisFieldsDAL chartAxisFieldsDAL = (IChartAxisFieldsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartAxisFieldsDAL));
                    
                    // Each axis field is updated in place. ChartId is not set on them here, so
                    // each entry goes to the DAL with whatever ids it already holds.
                    foreach (KeyValuePair<string, ChartAxisFields> chartAxisField in chartDetails.ChartsAxisFields)
                    {
                        chartAxisFieldsDAL.UpdateChartAxisFields(chartAxisField.Value);
                    }

                    // UpdateChartProperties enumerates ChartsProperties without a null check,
                    // which relies on the non-empty check above.
                    UpdateChartProperties(chartDetails);

                    chartEditTransactionScope.Complete();
                }
            }
            catch (DbException dbException)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while Adding the chart details"), dbException);
            }
            catch (ArgumentException argumentException)
            {
                // An ArgumentException raised inside the try, from the DAL or the property helper,
                // is rewrapped with its original message.
                throw new ChartBuilderException(argumentException.Message, argumentException);
            }
        }

        /// <summary>
        /// Updates the chart properties.
        /// </summary>
        /// <param name="chartDetails">The chart details.</param>
        private static void UpdateChartProperties(ChartDetails chartDetails)
        {
            // Selects the ChartsProperties entries whose Sections.SectionId equals
            // ChartSectionConstants.Chart, ignoring case. Every entry must have a non-null
            // Sections with a non-null SectionId, because the filter dereferences both.
            var chartProps = chartDetails.ChartsProperties.Where(cp => cp.Value.Sections.SectionId.Equals(ChartSectionConstants.Chart, StringComparison.OrdinalIgnoreCase)).ToDictionary(t => t.Key, t => t.Value);
            IChartPropertiesDAL chartPropertiesDAL = (IChartPropertiesDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL));
            // When at least one Chart-section entry exists, DeleteChartPropertyValues is called
            // with the chart and tenant ids, and then only the Chart-section entries are inserted
            // again. If there is none, nothing is deleted.
            if (chartProps.Count > 0)
            {
                chartPropertiesDAL.DeleteChartPropertyValues(chartDetails.ChartId, chartDetails.TenantId);
                foreach (var chartProperty in chartProps)
                {
                    chartPropertiesDAL.AddChartPropertyValues(chartProperty.Value);
                }
            }
            // This block adds values only and deletes nothing first. It runs only when
            // OtherProperties is non-empty, and it adds the non-Chart entries from
            // ChartsProperties and the values of every section in OtherProperties.
            if (chartDetails.OtherProperties != null && chartDetails.OtherProperties.Count > 0)
            {
                // Example: ChartsProperties with three Chart entries and one Legend entry, plus
                // OtherProperties with two sections of two values each, gives otherProps of 1 + 4
                // = 5 entries, each passed to AddChartPropertyValues. SelectMany flattens each
                // section dictionary into KeyValuePair items, the same element type as
                // ChartsProperties, which lets Concat join the two sequences.
                var otherProps = chartDetails.ChartsProperties.Where(op => !op.Value.Sections.SectionId.Equals(ChartSectionConstants.Chart, StringComparison.OrdinalIgnoreCase)).Concat(chartDetails.OtherProperties.Values.SelectMany(op => op)).ToList();
                if (otherProps.Count > 0)
                {
                    foreach (var props in otherProps)
                    {
                        chartPropertiesDAL.AddChartPropertyValues(props.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the charts which starts with the given chart name.
        /// </summary>
        /// <param name="chartName">Name of the chart.</param>
        /// <param name="tenantId">The tenant Id.</param>
        /// <returns>List of ChartDetails collection having chart name starts with given chartname.</returns>
        public Dictionary<string, ChartDetails> FindChartsByName(string chartName, string tenantId)
        {
            // An empty name or tenant returns null before any privilege check. The DAL does the
            // matching itself.
            if (string.IsNullOrEmpty(chartName) || string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            if (!((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilege(ChartPrivilegeConstants.ViewChart))
            {
                throw new UnauthorizedAccessException("Permission to find charts by name is denied.");
            }

            // There is no try block here, so a DbException from the DAL reaches the caller
            // unwrapped.
            return ((IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL))).FindChartsByName(chartName, tenantId);
        }

        /// <summary>
        /// Gets the charts by source id.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public Dictionary<string, ChartDetails> GetChartsBySourceId(string sourceId, string tenantId)
        {
            Guard.NullOrEmpty("sourceId", sourceId);
            Guard.NullOrEmpty("tenantId", tenantId);

            IAccessControlService accessControl = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Requires both ids and the ViewChart privilege. DeactivateChart uses this result to
            // count the charts that share a source.
            if (!accessControl.CheckPrivilege(ChartPrivilegeConstants.ViewChart))
            {
                throw new UnauthorizedAccessException("Permission to view chart is denied.");
            }

            try
            {
                IChartDetailsDAL chartDetailsDAL;
                chartDetailsDAL = (IChartDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IChartDetailsDAL));
                return chartDetailsDAL.GetChartsBySourceId(sourceId, tenantId);
            }
            catch (DbException dbException)
            {
                throw new ChartBuilderException(string.Format("Exception Occured while Getting the Charts By SourceId"), dbException);
            }
        }

        /// <summary>
        /// Saves the query as chart - Creates a new chart with given details. This also adds the new query as a data source for the chart.
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="chartName">Name of the chart.</param>
        /// <param name="chartOptions">The chart options date.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public string SaveQueryAsChart(string queryId, string chartName, string chartOptions, string tenantId, string userId)
        {
            // All five arguments are required. tenantId goes to the chart and the data source, and
            // userId to the chart's AddedBy and the property entries, but the data source's
            // CreatedBy comes from UserIdentity.UserId.
            Guard.NullOrEmpty("queryId", queryId);
            Guard.NullOrEmpty("chartName", chartName);
            Guard.NullOrEmpty("chartOptions", chartOptions);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("userId", userId);

            // This duplicate check runs before the query lookup. AddChartDetails repeats it later,
            // together with the AddChart privilege check.
            if (CheckDuplicateChartName(chartName, tenantId))
            {
                throw new DuplicateChartNameException();
            }

            var queryDetailsService = ServiceLocator.Resolve<IQueryDetailsService>();

            // A missing query is reported as ChartBuilderException before anything is written.
            var queryDetails = queryDetailsService.GetQueryDetailsByQueryId(queryId);
            if (queryDetails == null)
            {
                throw new ChartBuilderException("Invalid queryId! QueryDetails not found for the given queryId.");
            }

            // chartOptions is parsed and flattened into dotted keys, and the result must contain
            // seriesDefaults.type. Example: when the nested object arrives as a Dictionary<string,
            // object>, {"seriesDefaults":{"type":"bar"}} yields the key seriesDefaults.type with
            // the value bar, which becomes ChartType.
            var chartProperties = TransformChartPropertiesFromJson(chartOptions, tenantId, userId);
            if (chartProperties == null || !chartProperties.ContainsKey("seriesDefaults.type"))
            {
                throw new ChartBuilderException("Invalid chart options given!");
            }
            var chartType = chartProperties["seriesDefaults.type"].PropertyValue;
            string chartId;

            TransactionOptions transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
            // The data source insert and the chart insert share this ReadCommitted scope.
            // AddChartDetails opens its own Required scope, which joins this one, so nothing
            // commits until Complete is called here.
            using (TransactionScope transactionalScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                var dataSourceService = ServiceLocator.Resolve<IDataSourceService>();

                // The new data source wraps the query: SourceContentId is the query id, the source
                // type id is a fixed constant, and the name joins the query name and chart name
                // with an underscore, so Sales and Monthly give Sales_Monthly. The id it returns
                // becomes the chart's ChartSourceId.
                var dataSourceId = dataSourceService.AddSource(new DataSource
                    {
                        SourceContentId = queryId,
                        SourceTypeId = "35782E2D-8FE9-4444-8C8D-D5F77855BE29",
                        Status = true,
                        TenantId = tenantId,
                        CreatedBy = UserIdentity.UserId,
                        CreatedOn = DateTime.Now,
                        Name = queryDetails.Name + "_" + chartName,
                        DataSourceContent = null
                    });

                // The raw options JSON is stored in ChartOptions, and of the flattened properties
                // only seriesDefaults.type is used, as ChartType. No axis fields are set, so
                // AddChartDetails inserts just the chart row.
                var chartDetails = new ChartDetails
                    {
                        ChartName = chartName,
                        ChartType = chartType,
                        TenantId = tenantId,
                        ChartSourceId = dataSourceId,
                        ChartOptions = chartOptions,
                        AddedBy = userId,
                        AddedOn = DateTime.Now,
                        Status = true
                    };

                chartId = AddChartDetails(chartDetails);

                // If any step throws before this line, the scope is disposed uncompleted and the
                // transaction is rolled back.
                transactionalScope.Complete();
            }

            return chartId;
        }

        private static Dictionary<string, ChartPropertyValues> TransformChartPropertiesFromJson(string json, string tenantId, string userId)
        {
            // Deserializes the JSON into a string-keyed object map using
            // NestedJsonObjectConverter, then flattens it. Malformed JSON makes JsonConvert throw,
            // and that exception is not wrapped.
            var jsonObjects = JsonConvert.DeserializeObject<IDictionary<string, object>>(json, new NestedJsonObjectConverter());
            var chartProperties = new Dictionary<string, ChartPropertyValues>();

            AddPropValue(tenantId, userId, jsonObjects, chartProperties);
            return chartProperties;
        }

        /// <summary>
        /// Walks one level of the map and builds each key as prefix, a dot, then the name. It
        /// recurses into Dictionary&lt;string, object&gt; values with the longer key as the new
        /// prefix. Example: prefix seriesDefaults and key type give seriesDefaults.type, while at
        /// the top level the prefix is empty, so the key is just type.
        /// </summary>
        private static void AddPropValue(string tenantId, string userId, IDictionary<string, object> items, Dictionary<string, ChartPropertyValues> chartProperties, string prefix = "")
        {
            foreach (var json in items)
            {
                var prop = string.IsNullOrEmpty(prefix) ? "" : prefix + ".";
                prop += json.Key;
                if (json.Value is Dictionary<string, object>)
                {
                    AddPropValue(tenantId, userId, json.Value as Dictionary<string, object>, chartProperties, prop);
                }
                else if (json.Value != null)
                {
                    // Null leaves are skipped, and when two paths flatten to the same key the
                    // first one added is kept. Every other non-dictionary value is stored through
                    // ToString().
                    if (!chartProperties.ContainsKey(prop))
                    {
                        // Each entry gets a fixed section id constant and an empty
                        // SectionPropertyId. PropertyId is the dotted path, and the tenant and
                        // user come from the caller.
                        chartProperties.Add(prop, new ChartPropertyValues
                            {
                                SectionId = "5EFD8340-540F-E111-B266-B8AC6F2D3722",
                                SectionPropertyId = "",
                                PropertyId = prop,
                                PropertyValue = json.Value.ToString(),
                                AddedBy = userId,
                                AddedOn = DateTime.Now,
                                Status = true,
                                TenantId = tenantId
                            });
                    }
                }
            }
        }

        #endregion IChartDetailsService Members
    }
}
