/*
 * Stores and reads chart axis rows in the ChartAxisFields table: it inserts a row and returns its
 * new id, loads rows for one chart or for many, updates one row by id, and marks all rows of given
 * charts inactive. Every database call follows the same order: build a query object with named
 * parameters, create DBAccess for the fixed connection name and the current tenant, raise
 * privilege, run the query, and clear the elevation in a finally block so it doesn't outlive the
 * call even when the query throws. Both reads map each row through ReadChartAxisFieldsFromReader.
 * Queries over several chart ids expand the ids into numbered parameters through
 * BuildChartIdParameters.
 */
#region â­ Imports â­

using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using NorbeVex.ChartBuilder.DAL;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.DAL;
using NorbeVex.Library;

#endregion

namespace NorbeVex.ChartBuilder.SqlDAL
{
    /// <summary>
    /// Holds no fields, so each call builds its own query and DBAccess and stands alone.
    /// </summary>
    public class ChartAxisFieldsDAL : IChartAxisFieldsDAL
    {
        #region Public Methods [Chart Axis]


        /// <summary>
        /// Method to store the axis fields details
        /// </summary>
        /// <param name="chartAxisFields">Chart axis field object</param>
        /// <returns>chart axis field id</returns>
        public string AddChartAxisFields(ChartAxisFields chartAxisFields)
        {
            StringBuilder strColumns = new StringBuilder();
            strColumns.Append(@" (ChartAxisFields_ChartId,ChartAxisFields_AxisName,ChartAxisFields_AxisFieldName,ChartAxisFields_AxisTitle, ");
            // The column list and the Values list must stay in the same order, nine items each,
            // and the OUTPUT clause makes the insert return the generated ChartAxisFields_Id as a
            // result row, which InsertAndReturnGUID hands back as a string.
            strColumns.Append("ChartAxisFields_Interval, ChartAxisFields_IsDependant, ChartAxisFields_AddedBy,ChartAxisFields_AddedOn,ChartAxisFields_Status) OUTPUT Inserted.ChartAxisFields_Id ");
            InsertQuery addChartAxisFieldsQuery = new InsertQuery(GetConnectionStringName())
            {
                Columns = strColumns,
                Values = new StringBuilder(" (@ChartId,@Axis,@Field,@title,@interval,@dependent,@addedBy,@addedOn,@status) "),

                PrimaryTableName = "ChartAxisFields"
            };

            // Each name added here must match a placeholder in Values; a placeholder with no
            // matching parameter makes the insert fail when it runs.
            addChartAxisFieldsQuery.AddParameter("@ChartId", chartAxisFields.ChartId);
            addChartAxisFieldsQuery.AddParameter("@Axis", chartAxisFields.AxisName);
            addChartAxisFieldsQuery.AddParameter("@Field", chartAxisFields.FieldName);
            addChartAxisFieldsQuery.AddParameter("@title", chartAxisFields.Title);
            addChartAxisFieldsQuery.AddParameter("@interval", chartAxisFields.Interval);
            addChartAxisFieldsQuery.AddParameter("@dependent", chartAxisFields.IsDependant);
            addChartAxisFieldsQuery.AddParameter("@addedBy", chartAxisFields.AddedBy);
            addChartAxisFieldsQuery.AddParameter("@addedOn", chartAxisFields.AddedOn);
            addChartAxisFieldsQuery.AddParameter("@status", chartAxisFields.Status);
            try
            {
                DBAccess dbAccessCharts = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                // Elevation is raised only right before the call, and the finally below clears it
                // on both the return path and the exception path.
                Context.ElevatePrivilege();
                return dbAccessCharts.InsertAndReturnGUID(addChartAxisFieldsQuery, "ChartAxisId");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to get the chart axis field details for chart
        /// </summary>
        /// <param name="chartId">Chart id</param>
        /// <returns>Chart axis field details</returns>
        public Dictionary<string, ChartAxisFields> GetChartAxisFieldsForChart(string chartId)
        {
            FetchQuery chartAxisFieldsQuery = new FetchQuery(GetConnectionStringName());
            {
                // SELECT * is safe for the mapper, which reads columns by name rather than by
                // position, but every column it reads must exist. No Status filter is applied, so
                // deactivated rows are returned too.
                chartAxisFieldsQuery.SelectCondition = new StringBuilder("SELECT * FROM ChartAxisFields ");
                chartAxisFieldsQuery.FilterCondition = new StringBuilder(" ChartAxisFields_ChartId =@chartId ");
            }
            chartAxisFieldsQuery.AddParameter("@chartId", chartId);

            // Declared outside the try so the finally can close it; it stays null if ExecuteReader
            // throws.
            IDataReader dataReader = null;

            try
            {
                Dictionary<string, ChartAxisFields> dctChartAxisFields = new Dictionary<string, ChartAxisFields>();
                DBAccess dbAccessCharts = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dataReader = dbAccessCharts.ExecuteReader(chartAxisFieldsQuery);
                while (dataReader.Read())
                {
                    ChartAxisFields NewChartAxisFields = new ChartAxisFields();
                    NewChartAxisFields = ReadChartAxisFieldsFromReader(dataReader);
                    // Rows with an empty id or chart id are skipped, and when two rows share an
                    // axis name only the first one read is kept. For example, rows with axis names
                    // X, Y, X give a dictionary with keys X and Y, where X holds the first row.
                    if (NewChartAxisFields != null && !string.IsNullOrEmpty(NewChartAxisFields.AxisId) && !string.IsNullOrEmpty(NewChartAxisFields.ChartId) && !dctChartAxisFields.ContainsKey(NewChartAxisFields.AxisName))
                    {
                        dctChartAxisFields.Add(NewChartAxisFields.AxisName, NewChartAxisFields);
                    }
                }
                return dctChartAxisFields;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                // The null check covers a failure before the reader was assigned, so closing never
                // throws a NullReferenceException here.
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Method to get the chart axis field details for charts
        /// </summary>
        /// <param name="chartIds">List of chart id's</param>
        /// <returns>Dictionary containing the charts and corresponding chart axisfield details</returns>
        public Dictionary<string, Dictionary<string, ChartAxisFields>> GetChartAxisFieldsForCharts(string[] chartIds)
        {
            StringBuilder strSelectCdn = new StringBuilder();
            strSelectCdn.Append("SELECT * FROM ChartAxisFields ");

            FetchQuery chartAxisFieldsQuery = new FetchQuery(GetConnectionStringName());
            chartAxisFieldsQuery.SelectCondition = strSelectCdn;

            // BuildChartIdParameters adds one parameter per id to this query and returns their
            // names, so three ids give IN (@chartId0,@chartId1,@chartId2). An empty array gives IN
            // (''), which avoids an empty IN list that SQL would reject.
            strSelectCdn = new StringBuilder(" ChartAxisFields_ChartId IN (" + BuildChartIdParameters(chartAxisFieldsQuery, chartIds) + ")");
            // The ORDER BY travels in the filter text. The grouping loop below looks up each chart
            // by key, so its result does not depend on this order.
            strSelectCdn.Append(" ORDER BY ChartAxisFields_ChartId ASC");

            chartAxisFieldsQuery.FilterCondition = strSelectCdn;

            IDataReader dataReader = null;

            try
            {
                Dictionary<string, Dictionary<string, ChartAxisFields>> dctChartAxisFields = new Dictionary<string, Dictionary<string, ChartAxisFields>>();
                DBAccess dbAccessCharts = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dataReader = dbAccessCharts.ExecuteReader(chartAxisFieldsQuery);
                while (dataReader.Read())
                {
                    ChartAxisFields NewChartAxisFields = new ChartAxisFields();
                    NewChartAxisFields = ReadChartAxisFieldsFromReader(dataReader);
                    if (NewChartAxisFields != null && !string.IsNullOrEmpty(NewChartAxisFields.AxisId) && !string.IsNullOrEmpty(NewChartAxisFields.ChartId))
                    {
                        // Inner dictionaries are created only when a valid row for that chart is
                        // read. A requested chart id with no usable rows is therefore absent from
                        // the result rather than mapped to an empty dictionary.
                        if (!dctChartAxisFields.ContainsKey(NewChartAxisFields.ChartId))
                        {
                            dctChartAxisFields.Add(NewChartAxisFields.ChartId, new Dictionary<string, ChartAxisFields>());
                        }

                        // Within one chart, only the first row for each axis name is kept, the
                        // same rule as in the single-chart read.
                        if (!dctChartAxisFields[NewChartAxisFields.ChartId].ContainsKey(NewChartAxisFields.AxisName))
                        {
                            dctChartAxisFields[NewChartAxisFields.ChartId].Add(NewChartAxisFields.AxisName, NewChartAxisFields);
                        }
                    }
                }
                return dctChartAxisFields;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Method to update chart axis field
        /// </summary>
        /// <param name="chartAxisFields">chart axis field object</param>
        public void UpdateChartAxisFields(ChartAxisFields chartAxisFields)
        {
            StringBuilder strUpdateQuery = new StringBuilder();

            // Status, AddedBy and AddedOn are not in the SET list, so an update keeps the row's
            // original creator, creation time and active state.
            strUpdateQuery.Append("Update ChartAxisFields SET ChartAxisFields_ChartId=@ChartId,ChartAxisFields_AxisName=@Axis, ChartAxisFields_AxisFieldName=@Field,");
            strUpdateQuery.Append("ChartAxisFields_AxisTitle=@Title,ChartAxisFields_Interval=@interval,ChartAxisFields_IsDependant=@dependant, ");
            strUpdateQuery.Append("ChartAxisFields_UpdatedBy=@updatedBy, ChartAxisFields_UpdatedOn=@updatedOn ");
            UpdateQuery updQueryChartAxisFields = new UpdateQuery(GetConnectionStringName());
            {
                updQueryChartAxisFields.Query = strUpdateQuery;
                updQueryChartAxisFields.Condition = new StringBuilder(" ChartAxisFields_Id=@ChartAxisId ");
            }
            updQueryChartAxisFields.AddParameter("@ChartAxisId", chartAxisFields.AxisId);
            updQueryChartAxisFields.AddParameter("@ChartId", chartAxisFields.ChartId);
            updQueryChartAxisFields.AddParameter("@Axis", chartAxisFields.AxisName);
            updQueryChartAxisFields.AddParameter("@Field", chartAxisFields.FieldName);
            updQueryChartAxisFields.AddParameter("@Title", chartAxisFields.Title);
            updQueryChartAxisFields.AddParameter("@interval", chartAxisFields.Interval);
            updQueryChartAxisFields.AddParameter("@dependant", chartAxisFields.IsDependant);
            updQueryChartAxisFields.AddParameter("@UpdatedBy", chartAxisFields.UpdatedBy);
            updQueryChartAxisFields.AddParameter("@UpdatedOn", chartAxisFields.UpdatedOn);
            try
            {
                DBAccess dbAccessCharts = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                // Zero affected rows means no row has this id, and that is reported as an
                // ArgumentException that names the id.
                if (dbAccessCharts.ExecuteNonQuery(updQueryChartAxisFields) < 1)
                {
                    throw new System.ArgumentException(string.Format("Exception while updating the Chart axis fields for : {0}",chartAxisFields.AxisId));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to deactivate the chart axis fields
        /// </summary>
        /// <param name="chartIds">list of chart id's</param>
        public void DeactivateChartAxisFields(string[] chartIds)
        {
            StringBuilder strdctChartsSQL = new StringBuilder();

            // Deactivation is a soft delete: rows stay in the table with Status false and a new
            // updater stamp. The reads above do not filter on Status.
            strdctChartsSQL.Append("UPDATE ChartAxisFields SET ChartAxisFields_UpdatedBy=@updatedby,ChartAxisFields_UpdatedOn=@updatedon, ");
            strdctChartsSQL.Append("ChartAxisFields_Status = @status ");

            UpdateQuery query = new UpdateQuery(GetConnectionStringName());
            {
                query.Query = strdctChartsSQL;
                // The id parameters are added to the same query object that later receives the
                // updater and status parameters, so all of them travel together.
                query.Condition = new StringBuilder(" ChartAxisFields_ChartId IN (" + BuildChartIdParameters(query, chartIds) + ") ");
            }
            query.AddParameter("@updatedby", UserIdentity.UserId);
            // The time comes from the server clock and the user from the current identity, not
            // from any model object.
            query.AddParameter("@updatedon", DateTime.Now);
            query.AddParameter("@status", false);
            try
            {
                DBAccess dbAccessCharts = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                // If no rows match the given ids, it throws with the ids joined by commas, even
                // when the array was empty.
                if (dbAccessCharts.ExecuteNonQuery(query) < 1)
                {

                    throw new System.ArgumentException(string.Format("Exception while deactivating the Chart Axis Fields for : {0}", string.Join(",",chartIds)));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        #endregion Public Methods [Chart Axis]

        #region Private Methods

        /// <summary>
        /// Method to get the connection string name from the web.config
        /// </summary>
        /// <returns>connection string name</returns>
        private static string GetConnectionStringName()
        {
            // Every query object and every DBAccess in this class uses this one name, so changing
            // it moves all axis reads and writes together.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Method to add the chart id's as query parameters
        /// </summary>
        /// <param name="query">Query object</param>
        /// <param name="chartIds">list of chart id's</param>
        /// <returns>comma separated parameter names</returns>
        private static string BuildChartIdParameters(Query query, string[] chartIds)
        {
            // Returns a quoted empty string so callers can always wrap the result in IN (...).
            if (chartIds.Length == 0)
                return "''";

            List<string> parameterNames = new List<string>();
            for (int i = 0; i < chartIds.Length; i++)
            {
                // The index keeps each name unique within one query, for example @chartId0 and
                // @chartId1.
                string parameterName = "@chartId" + i;
                // A null id is bound as an empty string instead of null; the cast to object lets
                // the ?? combine the two operands.
                query.AddParameter(parameterName, (object)chartIds[i] ?? string.Empty);
                parameterNames.Add(parameterName);
            }
            return string.Join(",", parameterNames);
        }

        /// <summary>
        /// Method to read the chart axis fields from the data reader
        /// </summary>
        /// <param name="dataReader">Datareader object</param>
        /// <returns>Chart axis field object</returns>
        private static ChartAxisFields ReadChartAxisFieldsFromReader(IDataReader dataReader)
        {
            // A null or closed reader yields null, which both read loops skip through their null
            // check.
            if (dataReader == null)
                return null;
            if (dataReader.IsClosed)
                return null;

            // Interval, IsDependant, AddedOn and Status are parsed from their string form, so a
            // NULL in any of them becomes an empty string and makes the parse throw. Only
            // UpdatedBy and UpdatedOn accept NULL, which maps to null and DateTime.MinValue.
            // Boolean columns convert because a bool value prints as "True" or "False", which
            // Convert.ToBoolean accepts.
            return new ChartAxisFields
            {
                AxisId = dataReader["ChartAxisFields_Id"].ToString(),
                AxisName = dataReader["ChartAxisFields_AxisName"].ToString(),
                ChartId = dataReader["ChartAxisFields_ChartId"].ToString(),
                FieldName = dataReader["ChartAxisFields_AxisFieldName"].ToString(),
                Title = dataReader["ChartAxisFields_AxisTitle"].ToString(),
                Interval = float.Parse(dataReader["ChartAxisFields_Interval"].ToString()),
                IsDependant = Convert.ToBoolean(dataReader["ChartAxisFields_IsDependant"].ToString()),
                AddedBy = dataReader["ChartAxisFields_AddedBy"].ToString(),
                AddedOn = Convert.ToDateTime(dataReader["ChartAxisFields_AddedOn"].ToString()),
                UpdatedBy = dataReader["ChartAxisFields_UpdatedBy"] is DBNull ? null : dataReader["ChartAxisFields_UpdatedBy"].ToString(),
                UpdatedOn = dataReader["ChartAxisFields_UpdatedOn"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(dataReader["ChartAxisFields_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["ChartAxisFields_Status"].ToString())
            };
        }

        #endregion Private Methods
    }
}
