/*
 * Reads and writes reports, the report objects placed on them, and the list of report object
 * types, using parameterised SQL text that is built into FetchQuery, InsertQuery, UpdateQuery and
 * DeleteQuery objects and run through a new DBAccess for each call. Read methods stream rows from
 * an IDataReader into dictionaries keyed by id, using the private Fill helpers at the end of the
 * class, and close the reader in a finally block. Multi-statement writes run inside a
 * ReadCommitted TransactionScope that commits only when the whole loop or sequence finishes. A
 * report object with a null RowsPerPage column comes back as -1, and UpdateReportObject writes -1
 * back as NULL.
 */
namespace NorbeVex.ReportBuilder.SqlDAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using NorbeVex.DAL;
    using NorbeVex.Library;
    using NorbeVex.ReportBuilder.DAL;
    using NorbeVex.ReportBuilder.Model;
    using NorbeVex.Reporting.DataSources.Helpers;
    using System.Transactions;

    /// <summary>
    /// Data access for reports and their report objects. Every query is filtered by tenant id,
    /// except the type lookup and the source-id lookup. Each
    /// database call runs between Context.ElevatePrivilege and Context.ClearPrivilegeElevation.
    /// </summary>
    public class ReportDAL : IReportDAL
    {
        /// <summary>
        /// Returns the active reports that contain at least one active report object whose source
        /// is sourceId, keyed by report id; a report matches only when both the report row and the
        /// object row have status true.
        /// </summary>
        public Dictionary<string, Report> GetAllReportsBySourceId(string tenantId, string sourceId)
        {
            StringBuilder query = new StringBuilder();
            // DISTINCT is needed because the join yields one row per matching report object, so a
            // report holding two objects from the same source would otherwise come back twice; the
            // ContainsKey check below also guards against duplicates.
            query.Append("SELECT DISTINCT Report.* FROM Report ");
            query.Append("INNER JOIN ReportObject ON ReportObject.ReportObject_ReportId = Report.Report_Id ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = query;

            StringBuilder filterQuery = new StringBuilder();
            // The same @status parameter (true) is used for both the report and the report object,
            // so an active report whose only matching object is inactive is left out.
            filterQuery.Append(" ReportObject.ReportObject_SourceId=@sourceid AND ReportObject.ReportObject_TenantId=@tenantid ");
            filterQuery.Append(" AND Report.Report_Status=@status AND ReportObject.ReportObject_Status=@status ");

            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@sourceid", sourceId);
            fetchQuery.AddParameter("@tenantid", tenantId);
            fetchQuery.AddParameter("@status", true);

            IDataReader dataReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                // Elevation starts after the DBAccess is built and is always undone in the finally
                // block, even when ExecuteReader or a row conversion throws.
                Context.ElevatePrivilege();

                Dictionary<string, Report> reports = new Dictionary<string, Report>();
                dataReader = dbAccess.ExecuteReader(fetchQuery);

                while (dataReader.Read())
                {
                    Report report = FillReportFromReader(dataReader);

                    // Unlike GetAllReports, this check does not skip an empty Identifier, so a row
                    // with an empty id would be added under the key "".
                    if (report != null && !reports.ContainsKey(report.Identifier))
                    {
                        reports.Add(report.Identifier, report);
                    }
                }

                return reports;
            }
            finally
            {
                // The reader is closed in the finally block, so an exception while reading rows
                // still releases it; elevation is cleared first.
                Context.ClearPrivilegeElevation();

                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Method to check whether a report name already exist in DB for a tenant
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public bool CheckDuplicateReportName(string reportName, string tenantId, string reportId = null)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("Select Count(*) FROM Report ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = columns;

            StringBuilder filterQuery = new StringBuilder();
            // When reportId is given, that report is excluded from the count, so renaming a report
            // to its own current name is not reported as a duplicate; with no reportId every
            // active report of the tenant is checked.
            if (!string.IsNullOrEmpty(reportId))
            {
                // The trailing AND joins this optional clause to the fixed name, tenant and status
                // clause appended below, so the order of the two Append calls matters.
                filterQuery.Append(" Report_Id <> @reportId AND ");
                fetchQuery.AddParameter("@reportId", reportId);
            }
            filterQuery.Append("Report_Name=@name AND Report_TenantId = @tenantid AND Report_Status = @status");
            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@name", reportName);
            fetchQuery.AddParameter("@tenantid", tenantId);
            fetchQuery.AddParameter("@status", true);

            IDataReader dataReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);

                Context.ElevatePrivilege();

                dataReader = dbAccess.ExecuteReader(fetchQuery);
                int reportCount = 0;

                while (dataReader.Read())
                {
                    // COUNT(*) returns exactly one row; the value is parsed from its string form,
                    // so a count of 1 gives reportCount 1 and the method returns true.
                    reportCount = int.Parse(dataReader[0].ToString());
                }

                // Only active reports are counted, so a name held only by a report whose status is
                // false is free to reuse.
                return (reportCount > 0);
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Method to get the Report object from the DB for a particular report and tenantid
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="tenantId"></param>
        /// <returns>
        /// Report object
        /// </returns>
        public Report GetReport(string reportId, string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("SELECT * FROM Report ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = columns;

            StringBuilder filterQuery = new StringBuilder();
            // Report_Status must be true, so an inactive report is not returned even when its id
            // and tenant match.
            filterQuery.Append("Report_Id = @reportId AND Report_TenantId=@tenantId AND Report_Status=@status");
            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@reportId", reportId);
            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@status", true);

            IDataReader dataReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                Report report = null;

                dataReader = dbAccess.ExecuteReader(fetchQuery);
                // Report_Id is expected to be unique, but if several rows were returned the last
                // one read would win; when no row matches, report stays null and null is returned.
                while (dataReader.Read())
                {
                    report = FillReportFromReader(dataReader);
                }
                return report;
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Method to Insert the given Report Object in DB
        /// </summary>
        /// <param name="report">
        /// Report Object to saved to DB
        /// </param>
        /// <returns>
        /// Identifier of the inserted report
        /// </returns>
        public string AddReport(Report report)
        {
            StringBuilder columns = new StringBuilder();
            // The OUTPUT clause is placed in the column list so it lands between the column names
            // and VALUES, which is where SQL Server requires it; this is what lets the new
            // Report_Id come back from the insert.
            columns.Append(" (Report_TenantId,Report_Name,Report_Description,Report_CreatedBy,Report_CreatedOn,Report_Status) OUTPUT inserted.Report_Id ");

            InsertQuery saveQuery = new InsertQuery(DBHelpers.GetNorbeVexConnectionStringName);
            saveQuery.Columns = columns;
            // Report_CreatedOn is set by the database with GETDATE(), so report.CreatedOn is
            // ignored on insert and the stored time is the server's clock.
            saveQuery.Values = new StringBuilder(" (@TenantId,@Name,@Description,@CreatedBy,GETDATE(),@Status) ");
            saveQuery.PrimaryTableName = "Report";

            saveQuery.AddParameter("@TenantId", report.TenantId);
            saveQuery.AddParameter("@Name", report.Name);
            saveQuery.AddParameter("@Description", report.Description);
            saveQuery.AddParameter("@CreatedBy", report.CreatedBy);
            saveQuery.AddParameter("@Status", report.Status);

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                // InsertAndReturnGUID returns the generated key read from the Report_Id column of
                // the OUTPUT row; the caller uses this string as the new report's identifier.
                return dbAccess.InsertAndReturnGUID(saveQuery, "Report_Id");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to Update the given Report Object
        /// </summary>
        /// <param name="report">
        /// Report Object to Update Db
        /// </param>
        /// <returns>
        /// Number of rows updated
        /// </returns>
        public int UpdateReport(Report report)
        {
            StringBuilder columns = new StringBuilder();
            // Only name, description and the update audit fields change; tenant, creator, creation
            // time and status are left untouched by this statement.
            columns.Append("UPDATE Report SET Report_Name = @Name,Report_Description = @Description,Report_UpdatedBy = @UpdatedBy,Report_UpdatedOn = GETDATE() ");

            UpdateQuery updateQuery = new UpdateQuery(DBHelpers.GetNorbeVexConnectionStringName);
            updateQuery.Query = columns;
            // A report whose status is false, or that belongs to another tenant, is not matched,
            // so the method then returns 0 rows updated.
            updateQuery.Condition = new StringBuilder(" Report_Id = @Id AND Report_TenantId = @TenantId AND Report_Status=@status ");

            updateQuery.AddParameter("@Name", report.Name);
            updateQuery.AddParameter("@Description", report.Description);
            updateQuery.AddParameter("@UpdatedBy", report.UpdatedBy);
            updateQuery.AddParameter("@Id", report.Identifier);
            updateQuery.AddParameter("@TenantId", report.TenantId);
            updateQuery.AddParameter("@status", true);

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                // The return value is the affected-row count from ExecuteNonQuery, normally 1 on
                // success and 0 when nothing matched.
                return dbAccess.ExecuteNonQuery(updateQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to Delete the row corrosponding to reportId
        /// </summary>
        /// <param name="reportId">
        /// Refers to the Report ID.
        /// </param>
        /// <param name="tenantId"></param>
        /// <returns>
        /// 1 if Deleted successfully else 0
        /// </returns>
        public int DeleteReport(string reportId, string tenantId)
        {
            int deleted = 0;

            // All three deletes share one ReadCommitted transaction; if any of them throws,
            // Complete is never reached and disposing the scope rolls back the connections
            // enlisted in it, so a report is never left half deleted.
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
            {
                // Elevation is started inside the scope and cleared in the inner finally, which
                // runs before the scope is disposed.
                Context.ElevatePrivilege();
                try
                {

                DeleteQuery deleteQuery = new DeleteQuery(DBHelpers.GetNorbeVexConnectionStringName);

                // Deletion runs from the deepest child upward: result columns first, then report
                // objects, then the report itself.
                deleteQuery.Query = new StringBuilder(" DELETE FROM TableResultColumn ");
                // The result columns are found through a subquery on ReportObject, so this
                // statement must run before the ReportObject rows are removed; run afterwards, the
                // subquery would match nothing and the columns would stay.
                deleteQuery.Condition = new StringBuilder(" TableResultColumn_ReportObjectId in (SELECT ReportObject_Id FROM ReportObject WHERE ReportObject_ReportId=@reportid AND ReportObject_TenantId=@tenantId) ");

                deleteQuery.AddParameter("@reportid", reportId);
                deleteQuery.AddParameter("@tenantId", tenantId);

                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                deleted = dbAccess.ExecuteNonQuery(deleteQuery);

                deleteQuery = new DeleteQuery(DBHelpers.GetNorbeVexConnectionStringName);
                // Report objects of the report are removed whatever their status, unlike the
                // reads, which filter on status.
                deleteQuery.Query = new StringBuilder(" DELETE FROM ReportObject ");
                deleteQuery.Condition = new StringBuilder(" ReportObject_ReportId=@reportid AND ReportObject_TenantId=@tenantId ");

                deleteQuery.AddParameter("@reportid", reportId);
                deleteQuery.AddParameter("@tenantId", tenantId);

                dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                deleted += dbAccess.ExecuteNonQuery(deleteQuery);

                deleteQuery = new DeleteQuery(DBHelpers.GetNorbeVexConnectionStringName);
                // The report row is deleted whether its status is true or false, so this removes
                // reports that the other methods treat as inactive as well.
                deleteQuery.Query = new StringBuilder(" DELETE FROM Report ");
                deleteQuery.Condition = new StringBuilder(" Report_Id = @reportid AND Report_TenantId=@tenantId ");

                deleteQuery.AddParameter("@reportid", reportId);
                deleteQuery.AddParameter("@tenantId", tenantId);

                dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                deleted += dbAccess.ExecuteNonQuery(deleteQuery);
                // Complete is called only after all three statements succeed, marking the
                // transaction to commit when the scope is disposed.
                ts.Complete();
                }
                finally
                {
                Context.ClearPrivilegeElevation();
                }
            }
            // The row counts of the three deletes are summed and collapsed to a flag: for example
            // 3 columns plus 1 object plus 1 report gives 5, returned as 1, while a report id that
            // matches nothing gives 0.
            return deleted > 0 ? 1 : 0;
        }

        /// <summary>
        /// Method to get All Reports from the Report Table in DB
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>
        /// List of Report Objects retrieved
        /// </returns>
        public Dictionary<string, Report> GetAllReports(string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("SELECT * FROM Report ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = columns;

            StringBuilder filterQuery = new StringBuilder();
            // Only active reports of the tenant are returned; rows with an empty id or a repeated
            // id are skipped below.
            filterQuery.Append("Report_TenantId=@tenantid AND Report_Status=@status ");

            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@tenantid", tenantId);
            fetchQuery.AddParameter("@status", true);

            IDataReader dataReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                Dictionary<string, Report> reports = new Dictionary<string, Report>();
                dataReader = dbAccess.ExecuteReader(fetchQuery);

                while (dataReader.Read())
                {
                    Report report = FillReportFromReader(dataReader);

                    // The first row for an id wins; later rows with the same key are ignored
                    // rather than causing Add to throw.
                    if (report != null && !string.IsNullOrEmpty(report.Identifier) && !reports.ContainsKey(report.Identifier))
                    {
                        reports.Add(report.Identifier, report);
                    }
                }

                return reports;
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Method to save the given ReportObject object to DB
        /// </summary>
        /// <param name="reportObject">
        /// Report Object to be saved
        /// </param>
        /// <returns>
        /// Identifier of the inserted report object
        /// </returns>
        public string AddReportObject(ReportObject reportObject)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append(" (ReportObject_TenantId,ReportObject_ReportId,ReportObject_SourceId,ReportObject_Ordinal,ReportObject_TypeId,ReportObject_CreatedBy ");
            // The OUTPUT clause sits after the column list so the generated ReportObject_Id is
            // returned by the same INSERT statement.
            columns.Append(",ReportObject_CreatedOn,ReportObject_Status,ReportObject_RowsPerPage,ReportObject_Name) OUTPUT INSERTED.ReportObject_Id ");

            InsertQuery insertQuery = new InsertQuery(DBHelpers.GetNorbeVexConnectionStringName);
            insertQuery.Columns = columns;
            // ReportObject_Status is written as the literal 1, so every object inserted here
            // starts active whatever reportObject.Status holds.
            insertQuery.Values = new StringBuilder(" (@tenantId,@reportId,@objectSourceId,@ordinal,@typeid,@createdBy,GETDATE(),1,@rows,@name) ");
            insertQuery.PrimaryTableName = "ReportObject";

            insertQuery.AddParameter("@tenantId", reportObject.TenantId);
            insertQuery.AddParameter("@reportId", reportObject.ReportId);
            insertQuery.AddParameter("@typeid", reportObject.TypeId);
            // A null or empty SourceId is stored as NULL rather than as an empty string.
            if (string.IsNullOrEmpty(reportObject.SourceId))
            {
                insertQuery.AddParameter("@objectSourceId", DBNull.Value);
            }
            else
            {
                insertQuery.AddParameter("@objectSourceId", reportObject.SourceId);
            }
            insertQuery.AddParameter("@ordinal", reportObject.Ordinal);
            insertQuery.AddParameter("@createdBy", reportObject.CreatedBy);
            insertQuery.AddParameter("@rows", reportObject.RowsPerPage);
            // Only a null Name becomes NULL; an empty string is stored as an empty string, which
            // differs from the SourceId handling above.
            if (reportObject.Name == null)
            {
                insertQuery.AddParameter("@name", DBNull.Value);
            }
            else
            {
                insertQuery.AddParameter("@name", reportObject.Name);
            }

            try
            {
                var dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                // Returns the new ReportObject_Id taken from the OUTPUT row, as a string.
                return dbAccess.InsertAndReturnGUIDWithOutTenantContext(insertQuery, "ReportObject_Id");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to save the given ReportObject objects to DB
        /// </summary>
        /// <param name="reportObjects">
        /// Report Objects to be saved
        /// </param>
        /// <returns>
        /// Count of the given report objects
        /// </returns>
        public int AddReportObject(Dictionary<string, ReportObject> reportObjects)
        {
            InsertQuery saveQuery = null;

            // All inserts share one ReadCommitted transaction, so either every object in the
            // dictionary is saved or, if any insert throws, none of them are.
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
            {
                Context.ElevatePrivilege();
                try
                {
                foreach (var reportObject in reportObjects)
                {
                    saveQuery = new InsertQuery(DBHelpers.GetNorbeVexConnectionStringName);

                    // This batch insert writes neither RowsPerPage nor Name, so those columns take
                    // whatever the table gives them by default; use the single-object overload
                    // when they must be set.
                    saveQuery.Columns = new StringBuilder(" (ReportObject_TenantId,ReportObject_ReportId,ReportObject_SourceId,ReportObject_Ordinal,ReportObject_TypeId,ReportObject_CreatedBy,ReportObject_CreatedOn,ReportObject_Status) ");
                    saveQuery.Values = new StringBuilder(" (@tenantId,@reportId,@sourceId,@ordinal,@typeId,@createdBy,GETDATE(),1) ");
                    saveQuery.AddParameter("@tenantId", reportObject.Value.TenantId);
                    saveQuery.AddParameter("@reportId", reportObject.Value.ReportId);
                    if (!string.IsNullOrEmpty(reportObject.Value.SourceId))
                    {
                        saveQuery.AddParameter("@sourceId", reportObject.Value.SourceId);
                    }
                    else
                    {
                        saveQuery.AddParameter("@sourceId", DBNull.Value);
                    }
                    saveQuery.AddParameter("@ordinal", reportObject.Value.Ordinal);
                    saveQuery.AddParameter("@createdBy", reportObject.Value.CreatedBy);
                    saveQuery.AddParameter("@typeId", reportObject.Value.TypeId);
                    saveQuery.PrimaryTableName = "ReportObject";
                    DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                    // The dictionary keys are not used; each value supplies its own tenant and
                    // report id, so one call can insert objects for different reports.
                    dbAccess.ExecuteNonQuery(saveQuery);
                }
                // Complete is reached only after every insert in the loop succeeded; an empty
                // dictionary commits an empty transaction and the method returns 0.
                ts.Complete();
                }
                finally
                {
                Context.ClearPrivilegeElevation();
                }
            }
            // The result is the number of entries passed in, not a count of rows reported by the
            // database.
            return reportObjects.Count;
        }

        /// <summary>
        /// Method to update the given ReportObject objects to DB (only if any relavant details are passed - Empty check must be done by calling client)
        /// </summary>
        /// <param name="reportObjects">
        /// Report Objects to be saved
        /// </param>
        /// <returns>
        /// Count of the given report objects
        /// </returns>
        public int UpdateReportObjects(Dictionary<string, ReportObject> reportObjects)
        {
            UpdateQuery updateQuery = null;

            // Each object gets its own UPDATE, all in one ReadCommitted transaction, so a failure
            // part way through rolls back the earlier updates as well.
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
            {
                Context.ElevatePrivilege();
                try
                {
                foreach (var reportObject in reportObjects)
                {
                    updateQuery = new UpdateQuery(DBHelpers.GetNorbeVexConnectionStringName);
                    // Ordinal is an int and is written into the SQL text as a number, for example
                    // Ordinal 3 gives ReportObject_Ordinal = 3; the other values are passed as
                    // parameters.
                    updateQuery.Query = new StringBuilder("UPDATE ReportObject SET ReportObject_ReportId = @reportId,ReportObject_SourceId = @sourceId,ReportObject_Ordinal = " + reportObject.Value.Ordinal + ",ReportObject_UpdatedBy = @updatedBy,ReportObject_UpdatedOn = GETDATE() ");
                    updateQuery.Condition = new StringBuilder(" ReportObject_Id=@roid AND ReportObject_TenantId = @tenantId; ");

                    // Null strings are sent as empty strings, so a null SourceId is stored as ''
                    // here, whereas UpdateReportObject stores NULL for the same input; RowsPerPage
                    // and Name are not touched by this method.
                    updateQuery.AddParameter("@reportId", reportObject.Value.ReportId ?? string.Empty);
                    updateQuery.AddParameter("@sourceId", reportObject.Value.SourceId ?? string.Empty);
                    updateQuery.AddParameter("@updatedBy", reportObject.Value.UpdatedBy ?? string.Empty);
                    updateQuery.AddParameter("@roid", reportObject.Value.ReportObjectId ?? string.Empty);
                    updateQuery.AddParameter("@tenantId", reportObject.Value.TenantId ?? string.Empty);

                    DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                    dbAccess.ExecuteNonQuery(updateQuery);
                }
                // Completion happens only once every update has run without throwing.
                ts.Complete();
                }
                finally
                {
                Context.ClearPrivilegeElevation();
                }
            }
            // Returns the number of entries given, which can exceed the rows actually changed when
            // an id or tenant does not match.
            return reportObjects.Count;
        }

        /// <summary>
        /// Method to update the given ReportObject object to DB (only if any relavant details are passed - Empty check must be done by calling client)
        /// </summary>
        /// <param name="reportObject">
        /// Report Object to be saved
        /// </param>
        /// <returns>
        /// Number of rows updated
        /// </returns>
        public int UpdateReportObject(ReportObject reportObject)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("UPDATE ReportObject SET ReportObject_ReportId = @reportId,ReportObject_SourceId = ");
            // An empty SourceId writes the SQL literal null, and the @sourceId parameter is then
            // not added at all, so the text and the parameter list must agree.
            if (!string.IsNullOrEmpty(reportObject.SourceId))
            {
                columns.Append("@sourceId");
            }
            else
            {
                columns.Append("null");
            }

            columns.Append(" ,ReportObject_Ordinal = " + reportObject.Ordinal + ",ReportObject_UpdatedBy = @updatedBy,ReportObject_UpdatedOn = GETDATE() ");
            // -1 is the marker for no page size and becomes NULL, matching
            // FillReportObjectFromReader, which reads NULL as -1; any other value, for example 25,
            // is written into the text as ReportObject_RowsPerPage=25.
            if (reportObject.RowsPerPage == -1)
            {
                columns.Append(", ReportObject_RowsPerPage= null ");
            }
            else
            {
                columns.Append(", ReportObject_RowsPerPage=" + reportObject.RowsPerPage + " ");
            }

            // Name is always overwritten; a null Name is sent below as an empty string, so it is
            // stored as '' rather than NULL, unlike the insert.
            columns.Append(", ReportObject_Name=@name ");

            try
            {
                UpdateQuery updateQuery = new UpdateQuery(DBHelpers.GetNorbeVexConnectionStringName);
                updateQuery.Query = columns;
                updateQuery.Condition = new StringBuilder(" ReportObject_Id=@roid AND ReportObject_TenantId = @tenantId; ");

                updateQuery.AddParameter("@reportId", reportObject.ReportId ?? string.Empty);
                if (!string.IsNullOrEmpty(reportObject.SourceId))
                {
                    updateQuery.AddParameter("@sourceId", reportObject.SourceId);
                }
                updateQuery.AddParameter("@updatedBy", reportObject.UpdatedBy ?? string.Empty);
                updateQuery.AddParameter("@name", reportObject.Name ?? string.Empty);
                updateQuery.AddParameter("@roid", reportObject.ReportObjectId ?? string.Empty);
                updateQuery.AddParameter("@tenantId", reportObject.TenantId ?? string.Empty);

                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                // Elevation starts only after the query is fully built, just before it is run, and
                // is cleared in the finally block.
                Context.ElevatePrivilege();

                return dbAccess.ExecuteNonQuery(updateQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to Delete the row corrosponding to reportObjectId
        /// </summary>
        /// <param name="reportObjectId">
        /// Refers to the Report Object ID.
        /// </param>
        /// <param name="tenantId"></param>
        /// <returns>
        /// Number of rows deleted
        /// </returns>
        public int DeleteReportObject(string reportObjectId, string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("DELETE FROM ReportObject ");

            DeleteQuery deleteQuery = new DeleteQuery(DBHelpers.GetNorbeVexConnectionStringName);
            deleteQuery.Query = columns;
            // Only the ReportObject row is removed; its TableResultColumn rows are deleted
            // separately by DisAssociateColumnsFromReportObject.
            deleteQuery.Condition = new StringBuilder(" ReportObject_Id=@roid AND ReportObject.ReportObject_TenantId=@tenantid ");

            deleteQuery.AddParameter("@roid", reportObjectId);
            deleteQuery.AddParameter("@tenantid", tenantId);

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                // Returns the affected-row count, 0 when the id does not exist for that tenant.
                return dbAccess.ExecuteNonQuery(deleteQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to Change the status of the Report Object
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="reportObjectId"></param>
        /// <param name="futureState"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public int ResetReportObjectStatus(string reportId, string reportObjectId, int futureState, string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            // futureState is stored as given; the reads compare status columns with true, so a
            // value of 0 marks the object inactive for those filters.
            columns.Append("UPDATE ReportObject SET ReportObject_Status=@status ");

            UpdateQuery updateQuery = new UpdateQuery(DBHelpers.GetNorbeVexConnectionStringName);
            updateQuery.Query = columns;
            // The object must belong to both the given report and the given tenant, so an id that
            // belongs to another report is left unchanged and 0 is returned.
            updateQuery.Condition = new StringBuilder(" ReportObject_Id=@roid AND ReportObject.ReportObject_TenantId=@tenantid AND ReportObject_ReportId=@repid ");

            updateQuery.AddParameter("@roid", reportObjectId);
            updateQuery.AddParameter("@repid", reportId);
            updateQuery.AddParameter("@tenantid", tenantId);
            updateQuery.AddParameter("@status", futureState);

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                return dbAccess.ExecuteNonQuery(updateQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to get the List of Reports from DB
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>
        /// List of Reports
        /// </returns>
        public Dictionary<string, Report> GetReportsList(string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("SELECT * FROM Report ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = columns;

            StringBuilder filterQuery = new StringBuilder();
            // Returns the tenant's active reports; rows with an empty or repeated id are skipped
            // while reading.
            filterQuery.Append("Report_TenantId=@tenantId AND Report_Status=@status");

            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@status", true);

            IDataReader dataReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                Dictionary<string, Report> reports = new Dictionary<string, Report>();
                dataReader = dbAccess.ExecuteReader(fetchQuery);

                while (dataReader.Read())
                {
                    Report report = FillReportFromReader(dataReader);
                    // As in GetAllReports, an empty Identifier or a second row with the same id is
                    // ignored instead of raising an exception from Add.
                    if (report != null && !string.IsNullOrEmpty(report.Identifier) && !reports.ContainsKey(report.Identifier))
                    {
                        reports.Add(report.Identifier, report);
                    }
                }

                return reports;
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Method to Get List of ReportObjects from DB
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="tenantId"></param>
        /// <returns>
        /// List of ReportObjects
        /// </returns>
        public Dictionary<string, ReportObject> GetReportObjects(string reportId, string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            // SELECT * over the join returns the columns of both tables;
            // FillReportObjectFromReader reads only the ReportObject_ prefixed names, so the
            // Report columns do not clash.
            columns.Append("SELECT * FROM ReportObject INNER JOIN Report ON ReportObject.ReportObject_ReportId = Report.Report_Id ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName) { SelectCondition = columns };

            StringBuilder filterQuery = new StringBuilder();
            filterQuery.Append("ReportObject.ReportObject_ReportId = @reportid AND ReportObject.ReportObject_TenantId=@tenantId ");
            // The ORDER BY is appended to the filter text, so it follows the WHERE conditions, and
            // rows are read and added in ascending ordinal order; only the report's status is
            // checked, so inactive objects of an active report are included.
            filterQuery.Append("AND Report.Report_Status=@status ORDER BY ReportObject_Ordinal ASC ");

            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@reportid", reportId);
            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@status", true);

            // Reading, conversion, duplicate skipping and elevation are handled by the shared
            // FillReportObjectsFromQuery.
            return FillReportObjectsFromQuery(fetchQuery);
        }

        /// <summary>
        /// Method to Get List of ReportObjects from DB
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns>
        /// List of ReportObjects
        /// </returns>
        public Dictionary<string, ReportObject> GetReportObjects(string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("SELECT * FROM ReportObject ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName) { SelectCondition = columns };

            StringBuilder filterQuery = new StringBuilder();
            // Every report object of the tenant is returned, whatever its status and whatever
            // report it belongs to.
            filterQuery.Append(" ReportObject.ReportObject_TenantId=@tenantId ");

            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@status", true);

            // Uses the same reader-to-dictionary path as the report-scoped overload above.
            return FillReportObjectsFromQuery(fetchQuery);
        }

        /// <summary>
        /// Method to Get the List of ReportObjectTypes from DB
        /// </summary>
        /// <returns>
        /// List of ReportObjectTypes
        /// </returns>
        public Dictionary<string, ReportObjectType> GetReportObjectTypes()
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("SELECT * FROM ReportObjectType ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = columns;

            StringBuilder filterQuery = new StringBuilder();
            // Only active types are returned; the result is keyed by type id, skipping empty ids
            // and repeats.
            filterQuery.Append("ReportObjectType.ReportObjectType_Status=@status ");

            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@status", true);

            IDataReader dataReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                dataReader = dbAccess.ExecuteReader(fetchQuery);

                Dictionary<string, ReportObjectType> reportObjectTypes = new Dictionary<string, ReportObjectType>();
                while (dataReader.Read())
                {
                    ReportObjectType reportObjectType = FillReportObjectTypeFromReader(dataReader);
                    // The first row for a type id is kept; later rows with the same id are
                    // ignored.
                    if (reportObjectType != null && !string.IsNullOrEmpty(reportObjectType.Id) && !reportObjectTypes.ContainsKey(reportObjectType.Id))
                    {
                        reportObjectTypes.Add(reportObjectType.Id, reportObjectType);
                    }
                }

                return reportObjectTypes;
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Updates the positions of the report objects.
        /// </summary>
        /// <param name="reportObjectPositions">
        /// Report object Ids and their new positions as key value pair
        /// </param>
        /// <returns>
        /// Count of updated report objects
        /// </returns>
        public int UpdateReportObjectOrdinals(string reportId, string tenantId, Dictionary<String, int> reportObjectPositions)
        {
            UpdateQuery updateQuery = null;

            // Every ordinal change runs in one ReadCommitted transaction, so a reorder is applied
            // in full or not at all.
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
            {
                Context.ElevatePrivilege();
                try
                {
                foreach (var reportObject in reportObjectPositions)
                {
                    updateQuery = new UpdateQuery(DBHelpers.GetNorbeVexConnectionStringName);
                    // Each dictionary value is the new position and is written into the SQL text
                    // as a number; for example the entry "abc" mapped to 2 gives SET
                    // REPORTOBJECT_ORDINAL=2 for object abc.
                    updateQuery.Query = new StringBuilder(" UPDATE REPORTOBJECT SET REPORTOBJECT_ORDINAL=" + reportObject.Value);
                    // The condition also requires the object to belong to reportId and tenantId,
                    // so an id from another report or tenant updates nothing.
                    updateQuery.Condition = new StringBuilder(" REPORTOBJECT_REPORTID=@REPORTID AND ReportObject_TenantId = @TENANTID AND REPORTOBJECT_ID =@ROID; ");

                    updateQuery.AddParameter("@REPORTID", reportId);
                    updateQuery.AddParameter("@TENANTID", tenantId);
                    updateQuery.AddParameter("@ROID", reportObject.Key);

                    DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                    dbAccess.ExecuteNonQuery(updateQuery);
                }
                ts.Complete();
                }
                finally
                {
                Context.ClearPrivilegeElevation();
                }
            }
            // Returns how many positions were passed in, not how many rows changed.
            return reportObjectPositions.Count;
        }

        /// <summary>
        /// Gets reports corresponds to a name
        /// </summary>
        /// <param name="reportName">
        /// Name of the report to be searched
        /// </param>
        /// <returns>
        /// Returns List of Reports
        /// </returns>
        public Dictionary<string, Report> FindReports(string reportName, string tenantId)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("SELECT * FROM Report ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = columns;

            StringBuilder filterQuery = new StringBuilder();
            // The search term is wrapped in % on both sides, so it matches anywhere in the name or
            // the description; any % or _ inside the term acts as a LIKE wildcard, and only active
            // reports of the tenant are searched.
            filterQuery.Append("(Report_Name LIKE '%'+@name+'%' OR Report_Description LIKE '%'+@name+'%' ) AND Report_TenantId=@tenantid AND Report_Status=1 ");

            fetchQuery.FilterCondition = filterQuery;

            fetchQuery.AddParameter("@name", reportName);
            fetchQuery.AddParameter("@tenantid", tenantId);

            IDataReader dataReader = null;

            DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
            // Here elevation starts before the try block, so the finally block that clears it only
            // covers the query execution and reading that follow.
            Context.ElevatePrivilege();
            try
            {
                Dictionary<string, Report> reports = new Dictionary<string, Report>();
                dataReader = dbAccess.ExecuteReader(fetchQuery);

                while (dataReader.Read())
                {
                    Report report = FillReportFromReader(dataReader);
                    // As in GetAllReportsBySourceId, an empty Identifier is not filtered out.
                    if (report != null && !reports.ContainsKey(report.Identifier))
                    {
                        reports.Add(report.Identifier, report);
                    }
                }

                return reports;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets report object corresponds to report object guids
        /// </summary>
        /// <param name="reportObjectIds">
        /// </param>
        /// <returns>
        /// Returns Dictionary of ReportObject Id to Source Id
        /// </returns>
        public Dictionary<string, string> GetReportObjectSourceIds(List<string> reportObjectIds)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("SELECT ReportObject_Id,ReportObject_SourceId FROM ReportObject ");

            FetchQuery fetchQuery = new FetchQuery(DBHelpers.GetNorbeVexConnectionStringName);
            fetchQuery.SelectCondition = columns;

            StringBuilder filterQuery = new StringBuilder();
            List<string> parameterNames = new List<string>();
            // One parameter is created per id, named @roid0, @roid1 and so on, so a list of three
            // ids produces IN (@roid0,@roid1,@roid2); a null entry is sent as an empty string.
            for (int index = 0; index < reportObjectIds.Count; index++)
            {
                string parameterName = "@roid" + index;
                parameterNames.Add(parameterName);
                fetchQuery.AddParameter(parameterName, reportObjectIds[index] ?? string.Empty);
            }
            // An empty list produces IN ('') so the statement is still valid SQL instead of an
            // empty IN ().
            filterQuery.Append("ReportObject_Id IN (" + (parameterNames.Count > 0 ? string.Join(",", parameterNames) : "''") + ")");
            fetchQuery.FilterCondition = filterQuery;

            IDataReader dataReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();
                Dictionary<string, string> reportObjectIdVsSourceId = new Dictionary<string, string>();

                dataReader = dbAccess.ExecuteReader(fetchQuery);

                while (dataReader.Read())
                {
                    // When an id is passed twice, only the first row read is kept; a NULL source
                    // id becomes an empty string through ToString.
                    if (!reportObjectIdVsSourceId.ContainsKey(dataReader["ReportObject_Id"].ToString()))
                    {
                        reportObjectIdVsSourceId.Add(dataReader["ReportObject_Id"].ToString(), dataReader["ReportObject_SourceId"].ToString());
                    }
                }

                return reportObjectIdVsSourceId;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Removes every TableResultColumn row of one report object within a tenant, leaving the
        /// report object itself in place.
        /// </summary>
        public bool DisAssociateColumnsFromReportObject(string tenantId, string reportObjectId)
        {
            StringBuilder columns = new StringBuilder();
            columns.Append("DELETE FROM TableResultColumn ");

            DeleteQuery deleteQuery = new DeleteQuery(DBHelpers.GetNorbeVexConnectionStringName);
            deleteQuery.Query = columns;
            deleteQuery.Condition = new StringBuilder(" TableResultColumn_ReportObjectId=@ROID AND TableResultColumn_TenantId=@TID ");

            deleteQuery.AddParameter("@ROID", reportObjectId);
            deleteQuery.AddParameter("@TID", tenantId);

            try
            {
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();
                // Returns true whenever the delete runs, including when no column rows matched; a
                // failure surfaces as an exception rather than as false.
                return dbAccess.ExecuteNonQuery(deleteQuery) >= 0;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Method to fill the Report Object using the Data Reader
        /// </summary>
        /// <param name="dataReader">
        /// Data Reader to populate the Report Object
        /// </param>
        /// <returns>
        /// Report Object from DataReader
        /// </returns>
        private static Report FillReportFromReader(IDataReader dataReader)
        {
            // Returns null only for a null reader; the callers check for null before adding the
            // result.
            if (dataReader == null)
            {
                return null;
            }

            // Identifier and ReportId both receive Report_Id; a NULL UpdatedBy becomes null and a
            // NULL UpdatedOn becomes DateTime.MinValue, since DBNull converts to an empty string.
            // Dates and the status are converted through their string form, so they are parsed
            // with the current culture they were written out with.
            return (new Report
            {
                Identifier = dataReader["Report_Id"].ToString(),
                ReportId = dataReader["Report_Id"].ToString(),
                TenantId = dataReader["Report_TenantId"].ToString(),
                Name = dataReader["Report_Name"].ToString(),
                Description = dataReader["Report_Description"].ToString(),
                CreatedBy = dataReader["Report_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["Report_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["Report_UpdatedBy"].ToString()) ? null : dataReader["Report_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["Report_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["Report_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["Report_Status"].ToString())
            });
        }

        /// <summary>
        /// Method to fill the Report Object using the Data Reader
        /// </summary>
        /// <param name="dataReader">
        /// Data Reader to populate the Report Object
        /// </param>
        /// <returns>
        /// Report Object from DataReader
        /// </returns>
        private static ReportObject FillReportObjectFromReader(IDataReader dataReader)
        {
            // There is no null check here, unlike the other two Fill helpers; a NULL SourceId or
            // Name becomes an empty string, and a NULL RowsPerPage becomes -1, the same marker
            // UpdateReportObject turns back into NULL.
            return new ReportObject
            {
                ReportObjectId = dataReader["ReportObject_Id"].ToString(),
                TenantId = dataReader["ReportObject_TenantId"].ToString(),
                ReportId = dataReader["ReportObject_ReportId"].ToString(),
                SourceId = dataReader["ReportObject_SourceId"].ToString(),
                Ordinal = Convert.ToInt32(dataReader["ReportObject_Ordinal"].ToString()),
                RowsPerPage = string.IsNullOrEmpty(dataReader["ReportObject_RowsPerPage"].ToString()) ? -1 : Convert.ToInt32(dataReader["ReportObject_RowsPerPage"].ToString()),
                TypeId = dataReader["ReportObject_TypeId"].ToString(),
                CreatedBy = dataReader["ReportObject_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["ReportObject_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["ReportObject_UpdatedBy"].ToString()) ? null : dataReader["ReportObject_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["ReportObject_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["ReportObject_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["ReportObject_Status"].ToString()),
                Name = dataReader["ReportObject_Name"].ToString()
            };
        }

        /// <summary>
        /// Method to fill the Report Object Type using the Data Reader
        /// </summary>
        /// <param name="dataReader">
        /// Data Reader to populate the Report Object Type
        /// </param>
        /// <returns>
        /// Report Object Type from DataReader
        /// </returns>
        private static ReportObjectType FillReportObjectTypeFromReader(IDataReader dataReader)
        {
            if (dataReader == null)
            {
                return null;
            }

            // A NULL UpdatedBy becomes null and a NULL UpdatedOn becomes DateTime.MinValue,
            // following the same string-based conversion as the report helper.
            return (new ReportObjectType
            {
                Id = dataReader["ReportObjectType_Id"].ToString(),
                Name = dataReader["ReportObjectType_Name"].ToString(),
                CreatedBy = dataReader["ReportObjectType_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["ReportObjectType_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["ReportObjectType_UpdatedBy"].ToString()) ? null : dataReader["ReportObjectType_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["ReportObjectType_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["ReportObjectType_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["ReportObjectType_Status"].ToString())
            });
        }

        /// <summary>
        /// Method to get Report Objects as a Dictionary from FetchQuery
        /// </summary>
        /// <param name="fetchQuery"></param>
        /// <returns>
        /// Dictionary of ReportObjects
        /// </returns>
        private static Dictionary<string, ReportObject> FillReportObjectsFromQuery(FetchQuery fetchQuery)
        {
            IDataReader dataReader = null;

            try
            {
                // Shared by both GetReportObjects overloads; it runs the prepared query under
                // elevation and builds the dictionary keyed by ReportObject_Id.
                DBAccess dbAccess = new DBAccess(DBHelpers.GetNorbeVexConnectionStringName);
                Context.ElevatePrivilege();

                dataReader = dbAccess.ExecuteReader(fetchQuery);

                Dictionary<string, ReportObject> reportObjects = new Dictionary<string, ReportObject>();
                while (dataReader.Read())
                {
                    ReportObject reportObject = FillReportObjectFromReader(dataReader);
                    // Objects with an empty id are skipped and, for a repeated id, the first row
                    // read is kept, so Add never throws on a duplicate key.
                    if (reportObject != null && !string.IsNullOrEmpty(reportObject.ReportObjectId) && !reportObjects.ContainsKey(reportObject.ReportObjectId))
                    {
                        reportObjects.Add(reportObject.ReportObjectId, reportObject);
                    }
                }

                return reportObjects;
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }
    }
}
