/*
 * Stores and reads chart definitions in the ChartDetails table, scoped by tenant, for the chart
 * builder. Each method builds a FetchQuery, InsertQuery, UpdateQuery or DeleteQuery from SQL
 * fragments and named parameters, then runs it through a fresh DBAccess bound to the current
 * UserIdentity.TenantID. Every database call is wrapped in Context.ElevatePrivilege and a finally
 * block that calls Context.ClearPrivilegeElevation, so the elevation ends even when the query
 * throws. Reads go through ReadChartDetailsFromReader, which maps one row to a ChartDetails. Most
 * reads return only active rows, where the status column is true, and key their results by chart
 * id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Transactions;
using NorbeVex.ChartBuilder.DAL;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.ChartBuilder.SqlDAL
{
    /// <summary>
    /// Implements IChartDetailsDAL with no instance state, so each call builds its own queries and
    /// DBAccess object.
    /// </summary>
    public class ChartDetailsDAL : IChartDetailsDAL
    {

        /// <summary>
        /// Gets the name of the NorbeVexConnectionString connection string
        /// </summary>
        private static string _norbeVexConnectionStringName
        {
            // Every query and DBAccess in this class is built with this connection string name, so
            // changing it moves all chart reads and writes together.
            get { return "NorbeVexConnectionString"; }
        }

        /// <summary>
        /// Checks if the chart Name already exists
        /// </summary>
        /// <param name="chartName"> Chart name</param>
        /// <param name="tenantId">Tenant Id of the logged in user.</param>
        /// <returns>Returns true if the chart name already exists</returns>
        public bool CheckDuplicateChartName(string chartName, string tenantId)
        {
            // The select part and the filter part go into separate builders because FetchQuery
            // takes them as two properties and joins them itself.
            var selcondition = new StringBuilder();
            selcondition.Append("SELECT COUNT(*) FROM CHARTDETAILS ");
            var fetchQuery = new FetchQuery(_norbeVexConnectionStringName) { SelectCondition = selcondition };

            // The variable is reused for a new builder; the first builder has already been handed
            // to fetchQuery.SelectCondition, so that SELECT text is kept.
            selcondition = new StringBuilder();
            selcondition.Append("CHARTDETAILS_NAME=@name AND CHARTDETAILS_TENANTID=@tenantid AND CHARTDETAILS_STATUS=@status");
            fetchQuery.FilterCondition = selcondition;

            fetchQuery.AddParameter("@name", chartName);
            fetchQuery.AddParameter("@tenantid", tenantId);
            // Only active charts count, so a name held only by an inactive chart does not count as
            // a duplicate.
            fetchQuery.AddParameter("@status", true);

            IDataReader reader = null;
            try
            {
                var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
                // Elevation starts after DBAccess is built and just before the read, and the
                // finally block below always clears it.
                Context.ElevatePrivilege();
                //Get whether the chart name is duplicate or not.
                reader = sec.ExecuteReader(fetchQuery);

                int count = 0;
                // COUNT(*) returns a single row, so the loop runs once; if no row came back, count
                // would stay 0 and the result would be false.
                while (reader.Read())
                {
                    // For example, two active charts named "Sales" for the tenant give a count of
                    // 2, so the method returns true.
                    count = int.Parse(reader[0].ToString());
                }
                return (count > 0);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                // The reader is closed only after elevation is cleared, and only if ExecuteReader
                // got far enough to return one.
                if (reader != null) reader.Close();
            }
        }


        /// <summary>
        /// Adds a new chart
        /// </summary>
        /// <param name="chartDetails">ChartDetails object</param>
        /// <returns>Returns the new chartId</returns>
        public string AddChartDetails(ChartDetails chartDetails)
        {
            var querycolumns = new StringBuilder();
            // The OUTPUT Inserted.ChartDetails_ChartId clause comes right after the column list,
            // where SQL Server expects it before VALUES. It returns the id the database generates,
            // which InsertAndReturnGUID then reads by that column name.
            querycolumns.Append(@" (ChartDetails_DataSourceId,ChartDetails_TenantId,ChartDetails_Name,ChartDetails_Type,ChartDetails_AddedBy,ChartDetails_AddedOn, ");
            querycolumns.Append("ChartDetails_Status,ChartDetails_Options) OUTPUT Inserted.ChartDetails_ChartId");

            // Placeholders must stay in the same order as the column list above, since values are
            // matched by position.
            var queryvalues = new StringBuilder(" (@dataSrcId,@TenantId,@Name,@type,@addedBy,@addedOn,@status,@options) ");

            var insQuery = new InsertQuery(_norbeVexConnectionStringName)
            {
                Columns = querycolumns,
                Values = queryvalues
            };

            // PrimaryTableName tells InsertQuery which table to insert into.
            insQuery.PrimaryTableName = "ChartDetails";

            insQuery.AddParameter("@dataSrcId", chartDetails.ChartSourceId);
            insQuery.AddParameter("@TenantId", chartDetails.TenantId);
            insQuery.AddParameter("@Name", chartDetails.ChartName);
            insQuery.AddParameter("@type", chartDetails.ChartType);
            insQuery.AddParameter("@addedOn", chartDetails.AddedOn);
            insQuery.AddParameter("@addedBy", chartDetails.AddedBy);
            insQuery.AddParameter("@status", chartDetails.Status);

            // An empty ChartOptions string is stored as NULL, not as an empty string. When read
            // back through DbHelper.ToNullableString, it comes back as a null value.
            if (string.IsNullOrEmpty(chartDetails.ChartOptions))
            {
                insQuery.AddParameter("@options", DBNull.Value);
            }
            else
            {
                insQuery.AddParameter("@options", chartDetails.ChartOptions);
            }

            try
            {
                var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
                Context.ElevatePrivilege();

                //Add the new chart
                return sec.InsertAndReturnGUID(insQuery, "ChartDetails_ChartId");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Get Chart Details by DataSource
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="queryId">DataSource identifier</param>
        /// <returns>List of ChartDetails</returns>
        public Dictionary<string, ChartDetails> GetChartDetailsByDataSource(string tenantId, string queryId)
        {
            //Create Select query.
            var fetchQuery = new FetchQuery(_norbeVexConnectionStringName);
            var selcondition = new StringBuilder("SELECT * FROM ChartDetails ");
            fetchQuery.SelectCondition = selcondition;

            var condition = new StringBuilder();
            condition.Append(" ChartDetails_TenantId=@tenantId AND ChartDetails_DataSourceId=@dataSrcId AND ChartDetails_Status=@status");
            fetchQuery.FilterCondition = condition;

            fetchQuery.AddParameter("@tenantID", tenantId);
            fetchQuery.AddParameter("@dataSrcId", queryId);
            fetchQuery.AddParameter("@status", true);

            return FetchChartDetailsListFromQuery(fetchQuery);
        }


        /// <summary>
        /// Updates chart details
        /// </summary>
        /// <param name="chartDetails">ChartDetails object</param>
        public void UpdateChartDetails(ChartDetails chartDetails)
        {
            var querysb = new StringBuilder();
            // Only the data source, name, type and updated-by/updated-on fields change. Options,
            // status, tenant and the added fields keep their stored values.
            querysb.Append(@"Update ChartDetails SET ChartDetails_DataSourceId=@dataSrcId,ChartDetails_Name=@Name,ChartDetails_Type=@type,ChartDetails_UpdatedBy=@updatedBy,");
            querysb.Append(" ChartDetails_UpdatedOn=@updatedOn ");

            var updQuery = new UpdateQuery(_norbeVexConnectionStringName)
            {
                Query = querysb,
                Condition = new StringBuilder(" ChartDetails_ChartId=@chartId"),
            };

            updQuery.AddParameter("@dataSrcId", chartDetails.ChartSourceId);
            updQuery.AddParameter("@Name", chartDetails.ChartName);
            updQuery.AddParameter("@type", chartDetails.ChartType);
            updQuery.AddParameter("@UpdatedOn", chartDetails.UpdatedOn);
            updQuery.AddParameter("@UpdatedBy", chartDetails.UpdatedBy);
            updQuery.AddParameter("@chartId", chartDetails.ChartId);

            try
            {
                var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
                Context.ElevatePrivilege();
                //Update chart details
                if (sec.ExecuteNonQuery(updQuery) < 1)
                    throw new ArgumentException(string.Format("Exception while updating the Chart details for : {0}", chartDetails.ChartName));
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

        }

        /// <summary>
        /// Deletes a chart
        /// </summary>
        /// <param name="chartId">Chart Id</param>
        public void DeactivateChart(string chartId)
        {
            int output = 0;
            // All three deletes run inside one ReadCommitted transaction. If any of them throws,
            // Complete is never reached and disposing the scope rolls back the earlier deletes.
            using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
            {
                try
                {
                    // Elevation is set inside the transaction scope and cleared in the inner
                    // finally, before the scope is disposed.
                    Context.ElevatePrivilege();

                    //Delete any chartaxisfields set for this chart
                    var delQuery = new DeleteQuery(_norbeVexConnectionStringName)
                    {
                        Query = new StringBuilder(" DELETE FROM ChartAxisFields  "),
                        Condition = new StringBuilder(" ChartAxisFields_ChartId=@chartId AND ChartAxisFields_Status=@status ")
                    };

                    delQuery.AddParameter("@chartId", chartId);
                    delQuery.AddParameter("@status", true);

                    // output adds up the affected row counts from all three deletes, for example 3
                    // axis fields + 5 property values + 1 chart = 9.
                    output = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID).ExecuteNonQuery(delQuery);

                    //Delete any chartproperty values set for this chart
                    delQuery = new DeleteQuery(_norbeVexConnectionStringName)
                    {
                        Query = new StringBuilder(" DELETE FROM ChartPropertyValues  "),
                        Condition = new StringBuilder(" ChartPropertyValues_ChartId=@chartId AND ChartPropertyValues_Status=@status ")
                    };

                    delQuery.AddParameter("@chartId", chartId);
                    delQuery.AddParameter("@status", true);

                    output += new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID).ExecuteNonQuery(delQuery);

                    //Delete Chartdetails using chartId
                    delQuery = new DeleteQuery(_norbeVexConnectionStringName)
                    {
                        Query = new StringBuilder(" DELETE FROM ChartDetails  "),
                        Condition = new StringBuilder("  ChartDetails_ChartId=@chartId AND ChartDetails_Status=@status ")
                    };

                    delQuery.AddParameter("@chartId", chartId);
                    delQuery.AddParameter("@status", true);

                    output += new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID).ExecuteNonQuery(delQuery);

                    // The transaction commits as soon as all three deletes succeed, even if none
                    // of them removed a row.
                    scope.Complete();
                }
                finally
                {
                    Context.ClearPrivilegeElevation();
                }
            }
            // This check runs after the scope has been disposed. A total of zero means nothing
            // active existed for this chart id, and it is raised as an ArgumentException, with
            // nothing left to roll back.
            if (output < 1)
                throw new ArgumentException("Exception while Deactivating the Chart details ");
        }
        /// <summary>
        /// Gets a chart by chartid
        /// </summary>
        /// <param name="chartId">Chart Id</param>
        /// <param name="tenantId">Tenant id.</param>
        public ChartDetails GetChartDetails(string chartId, string tenantId)
        {
            IDataReader reader = null;
            try
            {
                var selcondition = new StringBuilder("SELECT * from ChartDetails ");
                var fetchQuery = new FetchQuery(_norbeVexConnectionStringName);
                fetchQuery.SelectCondition = selcondition;

                var condition = new StringBuilder();
                // The columns are qualified with the table name, but they match the unqualified
                // filters used elsewhere in this class.
                condition.Append("ChartDetails.ChartDetails_TenantId=@tenantId AND ChartDetails.ChartDetails_ChartId=@chartId ");
                condition.Append(" AND ChartDetails.ChartDetails_Status=@status");
                fetchQuery.FilterCondition = condition;

                fetchQuery.AddParameter("@tenantId", tenantId);
                fetchQuery.AddParameter("@chartId", chartId);
                fetchQuery.AddParameter("@status", true);

                var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
                Context.ElevatePrivilege();

                reader = sec.ExecuteReader(fetchQuery);
                // Stays null when no active chart matches the id and tenant, and that null is what
                // the caller gets.
                ChartDetails chartDetails = null;
                // If several rows matched, each would replace the previous one, so the last row
                // read wins.
                while (reader.Read())
                {
                    chartDetails = ReadChartDetailsFromReader(reader);
                }
                return chartDetails;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Gets all the available charts for the tenant
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>List of ChartDetails</returns>
        public Dictionary<string, ChartDetails> GetAllCharts(string tenantId)
        {
            // Defaults to active charts only.
            return GetAllCharts(tenantId, true);
        }

        /// <summary>
        /// Fetches all charts
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="status">Chart status - True/False</param>
        /// <returns>List of ChartDetails</returns>
        public Dictionary<string, ChartDetails> GetAllCharts(string tenantId, bool status)
        {
            var selcondition = new StringBuilder("SELECT * from ChartDetails ");
            var fetchQuery = new FetchQuery(_norbeVexConnectionStringName);
            fetchQuery.SelectCondition = selcondition;

            var condition = new StringBuilder();
            // The status parameter lets callers list inactive charts as well, using status false.
            condition.Append(" ChartDetails_TenantId=@tenantID AND ChartDetails_Status=@status");
            fetchQuery.FilterCondition = condition;

            fetchQuery.AddParameter("@tenantID", tenantId);
            fetchQuery.AddParameter("@status", status);

            return FetchChartDetailsListFromQuery(fetchQuery);
        }

        /// <summary>
        /// Gets all the available charts in the tenant
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>List of Chart Id and Name</returns>
        public Dictionary<string, string> GetAllChartsList(string tenantId)
        {
            // Only the id and name columns are selected, so ReadChartDetailsFromReader cannot be
            // used here; the reader is mapped inline instead.
            var condition = new StringBuilder("SELECT ChartDetails_ChartId,ChartDetails_Name FROM ChartDetails ");
            var fetchQuery = new FetchQuery(_norbeVexConnectionStringName);
            fetchQuery.SelectCondition = condition;

            condition = new StringBuilder();
            condition.Append(" ChartDetails_TenantId=@tenantID AND ChartDetails_Status=@status");
            fetchQuery.FilterCondition = condition;

            fetchQuery.AddParameter("@tenantID", tenantId);
            fetchQuery.AddParameter("@status", true);
            IDataReader reader = null;
            try
            {
                var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
                Context.ElevatePrivilege();

                reader = sec.ExecuteReader(fetchQuery);
                var list = new Dictionary<string, string>();
                while (reader.Read())
                {
                    // If the same chart id appears twice, the first name read is kept and later
                    // rows with that id are skipped.
                    if (!list.ContainsKey(reader["ChartDetails_ChartId"].ToString()))
                    {
                        list.Add(reader["ChartDetails_ChartId"].ToString(), reader["ChartDetails_Name"].ToString());
                    }
                }
                return list;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Finds a chart by name
        /// </summary>
        /// <param name="chartName">part of chart name to search</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>List of ChartDetails matching the condition</returns>
        public Dictionary<string, ChartDetails> FindChartsByName(string chartName, string tenantId)
        {
            var selcondition = new StringBuilder();
            selcondition.Append("SELECT * FROM ChartDetails ");
            var fetchQuery = new FetchQuery(_norbeVexConnectionStringName);
            fetchQuery.SelectCondition = selcondition;

            var condition = new StringBuilder();
            // The wildcards are joined to the parameter in SQL, so the search text is sent as a
            // parameter value and does not become part of the SQL text. Any % or _ typed by the
            // caller still acts as a LIKE wildcard. For example, "Sales" matches "Q1 Sales
            // Report". Status is compared with a literal 1, so only active charts are returned.
            condition.Append(@"ChartDetails_Name LIKE '%'+@name+'%' AND ChartDetails_TenantId=@tenantId AND ChartDetails_Status=1 ");
            fetchQuery.FilterCondition = condition;

            fetchQuery.AddParameter("@name", chartName);
            fetchQuery.AddParameter("@tenantId", tenantId);

            IDataReader reader = null;

            var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
            // Elevation is requested before the try block; the finally block clears it once the
            // read starts.
            Context.ElevatePrivilege();
            try
            {
                reader = sec.ExecuteReader(fetchQuery);

                var chartList = new Dictionary<string, ChartDetails>();
                while (reader.Read())
                {
                    var chartDetails = ReadChartDetailsFromReader(reader);
                    // Duplicate chart ids keep the first row read, since the dictionary key must
                    // be unique.
                    if (chartDetails != null && !chartList.ContainsKey(chartDetails.ChartId))
                    {
                        chartList.Add(chartDetails.ChartId, chartDetails);
                    }
                }
                return chartList;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Fetches a list of ChartDetails from the FetchQuery passed
        /// </summary>
        private static Dictionary<string, ChartDetails> FetchChartDetailsListFromQuery(FetchQuery fetchQuery)
        {
            IDataReader reader = null;
            try
            {
                var chartList = new Dictionary<string, ChartDetails>();
                var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
                Context.ElevatePrivilege();

                reader = sec.ExecuteReader(fetchQuery);
                while (reader.Read())
                {
                    var chartDetails = ReadChartDetailsFromReader(reader);
                    // Rows with a missing or empty chart id are dropped, because they cannot be
                    // dictionary keys or would collide. A repeated id keeps the first row.
                    if (chartDetails != null && !string.IsNullOrEmpty(chartDetails.ChartId) &&
                        !chartList.ContainsKey(chartDetails.ChartId))
                    {
                        chartList.Add(chartDetails.ChartId, chartDetails);
                    }
                }
                // An empty dictionary, not null, is returned when no rows match.
                return chartList;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Reads from the passed IDataReader and returns ChartDetails
        /// </summary>
        static ChartDetails ReadChartDetailsFromReader(IDataReader reader)
        {
            // A null or closed reader gives null instead of an exception, and every caller checks
            // for that null.
            if (reader == null || reader.IsClosed)
                return null;
            return new ChartDetails
            {
                ChartId = reader["ChartDetails_ChartId"].ToString(),
                ChartSourceId = reader["ChartDetails_DataSourceId"].ToString(),
                ChartName = reader["ChartDetails_Name"].ToString(),
                ChartType = reader["ChartDetails_Type"].ToString(),
                ChartOptions = DbHelper.ToNullableString(reader, "ChartDetails_Options"),
                AddedBy = reader["ChartDetails_AddedBy"].ToString(),
                AddedOn = Convert.ToDateTime(reader["ChartDetails_AddedOn"].ToString()),
                UpdatedBy = reader["ChartDetails_UpdatedBy"] is DBNull ? null : reader["ChartDetails_UpdatedBy"].ToString(),
                UpdatedOn = reader["ChartDetails_UpdatedOn"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(reader["ChartDetails_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(reader["ChartDetails_Status"].ToString()),
                TenantId = reader["ChartDetails_TenantId"].ToString()
            };


        }

        /// <summary>
        /// Returns the active charts that use the given data source for the tenant, keyed by chart
        /// id. It reads the rows inline instead of going through FetchChartDetailsListFromQuery, so
        /// rows with an empty chart id are not filtered out here.
        /// </summary>
        public Dictionary<string, ChartDetails> GetChartsBySourceId(string sourceId, string tenantId)
        {
            var selcondition = new StringBuilder();
            selcondition.Append("SELECT * FROM ChartDetails ");
            var fetchQuery = new FetchQuery(_norbeVexConnectionStringName);
            fetchQuery.SelectCondition = selcondition;

            var condition = new StringBuilder();
            // Status is matched with a literal 1, so only active charts are returned, as in
            // GetChartDetailsByDataSource.
            condition.Append(" ChartDetails_DataSourceId=@sourceId AND ChartDetails_TenantId=@tenantid AND ChartDetails_Status=1");
            fetchQuery.FilterCondition = condition;

            fetchQuery.AddParameter("@sourceId", sourceId);
            fetchQuery.AddParameter("@tenantId", tenantId);

            IDataReader reader = null;

            var sec = new DBAccess(_norbeVexConnectionStringName, UserIdentity.TenantID);
            // As in FindChartsByName, elevation begins before the try block, and the finally block
            // clears it together with closing the reader.
            Context.ElevatePrivilege();
            try
            {
                reader = sec.ExecuteReader(fetchQuery);

                var chartList = new Dictionary<string, ChartDetails>();
                while (reader.Read())
                {
                    var chartDetails = ReadChartDetailsFromReader(reader);
                    // A null result from the mapper is skipped. If the same chart id appears
                    // again, the first row read is kept.
                    if (chartDetails != null && !chartList.ContainsKey(chartDetails.ChartId))
                    {
                        chartList.Add(chartDetails.ChartId, chartDetails);
                    }
                }
                return chartList;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (reader != null) reader.Close();
            }
        }
    }
}
