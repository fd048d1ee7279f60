/*
 * Moves workflow request records between WFRequestModel lists and the WorkflowRequest table.
 * Inserts go through SqlBulkCopy and status updates through a SqlDataAdapter. Both are fed by a
 * DataTable whose columns depend on an isUpdate flag, so GetWorkflowRequestDataTable and
 * FillWorkflowRequestDataTable must be called with the same flag. Reads build a filtered,
 * oldest-first query and map each row back into a model. All three operations use the same
 * configured connection string, and each batch shares one database timestamp.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.SqlDAL
{
    public class WorkflowRequestDAL : IWorkflowRequestDAL
    {
        /// <summary>
        /// Inserts the request.
        /// </summary>
        /// <param name="lstWfRequestModel">The wf request models.</param>
        public void InsertRequests(List<WFRequestModel> lstWfRequestModel)
        {
            DataTable workflowRequestTable = GetWorkflowRequestDataTable(false);
            FillWorkflowRequestDataTable(workflowRequestTable, lstWfRequestModel, false);

            SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(GetConnectionString());
            try
            {
                // Mapping the columns by name makes SqlBulkCopy match the DataTable columns to the
                // target columns by name instead of by position. Id, UpdatedBy and UpdatedOn are
                // not mapped, so the insert does not set them.
                sqlBulkCopy.ColumnMappings.Clear();
                sqlBulkCopy.ColumnMappings.Add("TenantId", "TenantId");
                sqlBulkCopy.ColumnMappings.Add("WfId", "WfId");
                sqlBulkCopy.ColumnMappings.Add("MapId", "MapId");
                sqlBulkCopy.ColumnMappings.Add("Status", "Status");
                sqlBulkCopy.ColumnMappings.Add("CreatedBy", "CreatedBy");
                sqlBulkCopy.ColumnMappings.Add("CreatedOn", "CreatedOn");
                
                sqlBulkCopy.DestinationTableName = "WorkflowRequest";
                // The batch size equals the row count, so all rows go to the server in one batch;
                // for an empty list this is 0, which SqlBulkCopy also treats as a single batch.
                sqlBulkCopy.BatchSize = workflowRequestTable.Rows.Count;
                sqlBulkCopy.WriteToServer(workflowRequestTable);
            }
            finally
            {
                sqlBulkCopy.Close();
            }
        }

        /// <summary>
        /// Fetches the request model.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="status">The status.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public List<WFRequestModel> FetchRequestModel(string tenantId, string workflowId, WFRecordStatus status, int count)
        {
            List<WFRequestModel> wfRequestModelCollection = null;

            SqlConnection connection = new SqlConnection(GetConnectionString());
            SqlCommand fetchCommand = new SqlCommand();
            // With count 5 the query starts " SELECT TOP 5 * FROM WorkflowRequest WHERE Status =
            // @Status". A count of 0 or less drops the TOP clause and returns every matching row.
            StringBuilder fetchRequestQuery = new StringBuilder(count > 0 ? " SELECT TOP " + count : "SELECT");
            fetchRequestQuery.Append(" * FROM WorkflowRequest WHERE Status = @Status");
            if (!string.IsNullOrEmpty(tenantId))
            {
                fetchRequestQuery.Append(" AND TenantId = @TenantId");
                fetchCommand.Parameters.Add(new SqlParameter("@TenantId", tenantId));
            }
            if (!string.IsNullOrEmpty(workflowId))
            {
                fetchRequestQuery.Append(" AND WfId = @WfId");
                fetchCommand.Parameters.Add(new SqlParameter("@WfId", workflowId));
            }
            // Sorting by CreatedOn ascending puts the oldest requests first, so TOP picks the
            // earliest ones.
            fetchRequestQuery.Append(" ORDER BY CreatedOn ASC;");
            fetchCommand.Connection = connection;
            fetchCommand.CommandText = fetchRequestQuery.ToString();
            fetchCommand.CommandType = CommandType.Text;
            // The enum is stored and compared by name, and GetModelFromReader parses the same name
            // back with Enum.Parse.
            fetchCommand.Parameters.Add(new SqlParameter("@Status", status.ToString()));
            IDataReader reader = null;
            try
            {
                connection.Open();
                reader = fetchCommand.ExecuteReader();
                // count also serves as the list's initial capacity, so it must not be negative.
                wfRequestModelCollection = new List<WFRequestModel>(count);

                while (reader.Read())
                {
                    wfRequestModelCollection.Add(GetModelFromReader(reader));
                }
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }

                connection.Close();
            }

            return wfRequestModelCollection;
        }

        /// <summary>
        /// Updates the status of workflow request record.
        /// </summary>
        /// <param name="wfRequestModelList">The list of workflow request model.</param>
        public void UpdateRequestStatus(List<WFRequestModel> wfRequestModelList)
        {
            if (wfRequestModelList == null || wfRequestModelList.Count == 0)
            {
                // An empty list is rejected here with the same exception as a null list.
                throw new ArgumentNullException("wfRequestModelList", "WF Request Model list is null or empty.");
            }
            SqlConnection connection = new SqlConnection(GetConnectionString());
            try
            {
                DataTable workflowRequestTable = GetWorkflowRequestDataTable(true);
                FillWorkflowRequestDataTable(workflowRequestTable, wfRequestModelList, true);
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                // The UPDATE is attached as InsertCommand because rows newly added to a DataTable
                // have RowState Added. For such rows, SqlDataAdapter.Update runs InsertCommand, so
                // this UPDATE executes once per model.
                dataAdapter.InsertCommand = new SqlCommand("Update WorkflowRequest set Status = @Status, UpdatedBy = @UpdatedBy, UpdatedOn = @UpdatedOn  where Id = @Id;", connection);
                dataAdapter.InsertCommand.Parameters.Add("@Status", System.Data.SqlDbType.VarChar).SourceColumn = "Status";
                dataAdapter.InsertCommand.Parameters.Add("@UpdatedBy", System.Data.SqlDbType.UniqueIdentifier).SourceColumn = "UpdatedBy";
                dataAdapter.InsertCommand.Parameters.Add("@UpdatedOn", System.Data.SqlDbType.DateTime).SourceColumn = "UpdatedOn";
                dataAdapter.InsertCommand.Parameters.Add("@Id", System.Data.SqlDbType.UniqueIdentifier).SourceColumn = "Id";
                // UpdateRowSource.None stops the adapter from mapping any output back onto the
                // DataTable rows.
                dataAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                dataAdapter.Update(workflowRequestTable);
            }
            finally
            {
                // SqlDataAdapter.Update opens a closed connection itself and closes it again
                // afterwards, so this check usually finds the connection already closed.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Fills the workflow request data table.
        /// </summary>
        /// <param name="workflowRequestTable">The workflow request table.</param>
        /// <param name="wfReqestModel">The wf request model.</param>
        /// <param name="isUpdate">if set to <c>true</c> [is update].</param>
        private static void FillWorkflowRequestDataTable(DataTable workflowRequestTable, List<WFRequestModel> wfReqestModel, bool isUpdate)
        {
            // One timestamp is taken for the whole list, so every row in the batch gets the same
            // CreatedOn or UpdatedOn value.
            DateTime databseTime = DateTimeHelper.GetDatabaseDateTime();
            foreach (WFRequestModel wfRequestModel in wfReqestModel)
            {
                DataRow reportCategoryRow = workflowRequestTable.NewRow();

                reportCategoryRow["Status"] = wfRequestModel.Status.ToString();
                if (isUpdate)
                {
                    reportCategoryRow["Id"] = wfRequestModel.Id;
                    // The model's CreatedBy is written as UpdatedBy. Guid.Parse throws
                    // FormatException if it is not GUID text, and the same applies to TenantId and
                    // WorkflowId below.
                    reportCategoryRow["UpdatedBy"] = Guid.Parse(wfRequestModel.CreatedBy);
                    reportCategoryRow["UpdatedOn"] = databseTime;
                }
                else
                {
                    reportCategoryRow["TenantId"] = Guid.Parse(wfRequestModel.TenantId);
                    reportCategoryRow["WfId"] = Guid.Parse(wfRequestModel.WorkflowId);
                    reportCategoryRow["MapId"] = wfRequestModel.MapId;
                    reportCategoryRow["CreatedBy"] = Guid.Parse(wfRequestModel.CreatedBy);
                    reportCategoryRow["CreatedOn"] = databseTime;
                }

                workflowRequestTable.Rows.Add(reportCategoryRow);
            }
        }

        /// <summary>
        /// Gets the workflow request data table.
        /// </summary>
        /// <param name="isUpdate">if set to <c>true</c> [is update].</param>
        /// <returns></returns>
        private static DataTable GetWorkflowRequestDataTable(bool isUpdate)
        {
            DataTable tableName = new DataTable();
            tableName.Locale = CultureInfo.InvariantCulture;
            tableName.Columns.Add(new DataColumn("Status"));
            if (isUpdate)
            {
                // The update table has only Status, Id, UpdatedBy and UpdatedOn, which match the
                // four SourceColumn bindings in UpdateRequestStatus.
                tableName.Columns.Add(new DataColumn("Id", typeof(Guid)));
                tableName.Columns.Add(new DataColumn("UpdatedBy", typeof(Guid)));
                tableName.Columns.Add(new DataColumn("UpdatedOn", typeof(DateTime)));
            }
            else
            {
                // These insert columns match the six column mappings in InsertRequests.
                tableName.Columns.Add(new DataColumn("TenantId", typeof(Guid)));
                tableName.Columns.Add(new DataColumn("WfId", typeof(Guid)));
                tableName.Columns.Add(new DataColumn("MapId"));
                tableName.Columns.Add(new DataColumn("CreatedBy", typeof(Guid)));
                tableName.Columns.Add(new DataColumn("CreatedOn", typeof(DateTime)));
            }
            return tableName;
        }

        /// <summary>
        /// Gets the workflow request model from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static WFRequestModel GetModelFromReader(IDataReader dataReader)
        {
            // The Guid and uniqueidentifier columns come back as strings through ToString. Status
            // is parsed by name and throws ArgumentException for a name that WFRecordStatus does
            // not define.
            return new WFRequestModel
            {
                Id = dataReader["Id"].ToString(),
                TenantId = dataReader["TenantId"].ToString(),
                WorkflowId = dataReader["WfId"].ToString(),
                MapId = dataReader["MapId"].ToString(),
                CreatedBy = dataReader["CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["CreatedOn"]),
                Status = (WFRecordStatus)Enum.Parse(typeof(WFRecordStatus), dataReader["Status"].ToString())
            };
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionString()
        {
            // The same WorkFlowConnectionString entry that the instance repository uses must be
            // present in the configuration.
            return ConfigurationManager.ConnectionStrings["WorkFlowConnectionString"].ToString();
        }
    }
}
