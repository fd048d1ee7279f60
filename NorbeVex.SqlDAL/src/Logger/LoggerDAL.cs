/*
 * Reads exception log entries from SQL and stores exception subscriptions. SearchLog runs three
 * queries over the same joins and filters: a page of log rows numbered with ROW_NUMBER, the total
 * count of matching rows, and a PIVOT of Error, Critical and Warning counts. Each query gets its
 * own command, and GetSearchQuery is called once for each command so that the parameters are
 * attached to that command. Reader rows become CelloLogEntry objects through GetLoggerFromReader.
 * The subscription methods each open a short-lived LoggerDbContext on the same connection string
 * name.
 */
using NorbeVex.DAL.Logger;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.Logger;
using NorbeVex.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NorbeVex.SqlDAL.Logger
{
    /// <summary>
    /// Handler for DAL exception log operations
    /// </summary>
    public class LoggerDAL : ILoggerDAL
    {
        /// <summary>
        /// Seach Log based on condition
        /// </summary>
        /// <param name="searchCondition">Search condition</param>
        /// <returns>Search Result</returns>
        public CelloLogEntrySearchResult SearchLog(CelloLogEntrySearchCondition searchCondition)
        {
            CelloLogEntrySearchResult searchResult = new CelloLogEntrySearchResult();
            searchResult.Items = new List<CelloLogEntry>();

            StringBuilder sqlquery = new StringBuilder();
            // WHERE 1 = 1 lets every fragment from GetSearchQuery start with AND, whether or not
            // another filter came before it. The category join returns one row for each pair of
            // log and category.
            sqlquery.Append("SELECT EL.LogId, EC.CategoryName, EL.EventId,EL.Priority,El.TenantId,EL.Severity,El.UserID ,EL.Title, EL.TimeStamp, EL.MachineName, EL.ProcessID, EL.ProcessName, EL.Message, EL.FormattedMessage FROM ExceptionLog EL JOIN ExceptionCategoryLog ECL " +
               " ON EL.LogId = ECL.LogId JOIN ExceptionCategory EC ON EC.CategoryId= ECL.CategoryId WHERE 1 = 1");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // The command is created before the filter text is built, because GetSearchQuery adds
            // its parameters to the command it is given.
            DbCommand command = db.DbProviderFactory.CreateCommand();
            sqlquery.Append(GetSearchQuery(db, command, searchCondition));

            // To implement paging
            searchCondition.SortString = string.IsNullOrEmpty(searchCondition.SortString) || !IsSafeSortString(searchCondition.SortString) ? "TimeStamp" : searchCondition.SortString;
            // ORDER BY names cannot be passed as parameters, so the sort column and direction are
            // formatted straight into the text. These lines replace them with TimeStamp and DESC
            // when the values are empty, when SortString holds characters outside the allowed set,
            // or when the direction is not ASC or DESC. The fallback values are written back into
            // searchCondition.
            searchCondition.SortDirection = string.IsNullOrEmpty(searchCondition.SortDirection) || !IsSafeSortDirection(searchCondition.SortDirection) ? "DESC" : searchCondition.SortDirection;
            // The filtered query is wrapped in a CTE that numbers its rows from 1 in sort order.
            // The sort column must therefore be a column of the inner select, such as Title or
            // TimeStamp.
            sqlquery = new StringBuilder(string.Format("WITH rs as (SELECT ROW_NUMBER() OVER(ORDER BY {0} {1}) as rowNo, q.* FROM ( {2} ) as q)", searchCondition.SortString, searchCondition.SortDirection, sqlquery.ToString()));
            sqlquery.Append(" SELECT * FROM rs WHERE rowNo BETWEEN @recordStart AND @recordEnd");

            DbHelper.AddParameter("@recordStart", searchCondition.Offset, db, command);
            // Both bounds are inclusive and Offset is a 1-based row number. For example, Offset 11
            // with PageSize 10 gives rows 11 to 20. A PageSize of 0 sets the end one below the
            // start, so no rows come back.
            DbHelper.AddParameter("@recordEnd", searchCondition.Offset + (searchCondition.PageSize - 1), db, command);

            command.CommandText = sqlquery.ToString();
            command.CommandType = CommandType.Text;

            using (IDataReader dataReader = db.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    CelloLogEntry celloLogEntry = GetLoggerFromReader(dataReader);
                    searchResult.Items.Add(celloLogEntry);
                }
            }
            // Get total count
            var countCommand = db.DbProviderFactory.CreateCommand();
            // The count uses the same joins and filters without paging, so TotalCount covers every
            // matching row, counted once for each category row.
            sqlquery = new StringBuilder(" SELECT	Count(EL.LogId) totalCount"
                                                        + " FROM ExceptionLog EL JOIN ExceptionCategoryLog ECL "
                                          + " ON EL.LogId = ECL.LogId JOIN ExceptionCategory EC  "
                                          + " ON   EC.CategoryId= ECL.CategoryId "
                                          + " WHERE 1 = 1");
            // This second call normalizes the dates that the first call already wrote back into
            // searchCondition. It rounds them to the same midnight and 23:59:59, so all three
            // queries use identical bounds.
            sqlquery.Append(GetSearchQuery(db, countCommand, searchCondition));
            countCommand.CommandText = sqlquery.ToString();
            countCommand.CommandType = CommandType.Text;

            using (IDataReader dataReader = db.ExecuteReader(countCommand))
            {
                while (dataReader.Read())
                {
                    // The aggregate query yields a single row, and its value is converted through
                    // its text form to an int.
                    searchResult.TotalCount = int.Parse(dataReader["totalCount"].ToString());
                }
            }
            // Get Total Error, Critical, Warning

            var totalCommand = db.DbProviderFactory.CreateCommand();
            // Rows are first limited to the three severities and then to the shared filters. PIVOT
            // then turns each Severity value into a column holding its LogId count. If a Severity
            // filter is also set, only that column can count anything.
            sqlquery = new StringBuilder(" SELECT [Error] AS Error, [Critical] AS Critical, [Warning] AS Warning FROM  ( "
                                + " SELECT	EL.Severity, EL.LogId FROM ExceptionLog EL JOIN ExceptionCategoryLog ECL  "
                                + " ON EL.LogId = ECL.LogId "
                                + " JOIN ExceptionCategory EC   "
                                + " ON   EC.CategoryId= ECL.CategoryId "
                                + " "
                                + " WHERE EL.Severity in ('Error','Critical','Warning')  " + GetSearchQuery(db, totalCommand, searchCondition)
                                + " ) p "
                                + " PIVOT ( "
                                + " COUNT (LogId) "
                                + " FOR Severity IN ([Error],[Critical],[Warning]) "
                                + " ) AS pvt  ");
            totalCommand.CommandText = sqlquery.ToString();
            totalCommand.CommandType = CommandType.Text;

            using (IDataReader dataReader = db.ExecuteReader(totalCommand))
            {
                while (dataReader.Read())
                {
                    searchResult.TotalError = int.Parse(dataReader["Error"].ToString());
                    searchResult.TotalCritical = int.Parse(dataReader["Critical"].ToString());
                    searchResult.TotalWarning = int.Parse(dataReader["Warning"].ToString());

                }
            }

            return searchResult;
        }

        /// <summary>
        /// Checks that the sort expression holds only column names
        /// </summary>
        /// <param name="sortString">sort expression</param>
        /// <returns>true when safe to place in the query</returns>
        private static bool IsSafeSortString(string sortString)
        {
            // Allows letters, digits, underscore, dot, square brackets, comma and space, so a list
            // such as "Title, TimeStamp" passes. Quotes, parentheses, dashes and semicolons fail.
            // The + requires at least one character.
            return Regex.IsMatch(sortString, @"^[A-Za-z0-9_\.\[\], ]+$");
        }

        /// <summary>
        /// Checks that the sort direction is ASC or DESC
        /// </summary>
        /// <param name="sortDirection">sort direction</param>
        /// <returns>true when valid</returns>
        private static bool IsSafeSortDirection(string sortDirection)
        {
            // The comparison ignores case, so "asc" passes and is placed in the query exactly as
            // written.
            return string.Equals(sortDirection, "ASC", StringComparison.OrdinalIgnoreCase)
                || string.Equals(sortDirection, "DESC", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Connection String
        /// </summary>
        /// <returns>connection string</returns>
        private static string GetConnectionStringName()
        {
            // Returns the name of a connection string, not the string itself. Both
            // CelloDbFactory.CreateDataBase and LoggerDbContext resolve this name.
            return "NorbeVexConnectionString";
        }
        /// <summary>
        /// Search with condition based query
        /// </summary>
        /// <param name="db">database</param>
        /// <param name="command">command</param>
        /// <param name="condition">condition</param>
        /// <returns>sb</returns>
        private static StringBuilder GetSearchQuery(Database db, DbCommand command, CelloLogEntrySearchCondition condition)
        {
            StringBuilder sb = new StringBuilder();
            // A value of -1 is treated like an empty value and adds no tenant filter. Severage
            // below follows the same rule.
            if (!string.IsNullOrEmpty(condition.TenantId) && condition.TenantId != "-1")
            {
                sb.Append(" AND EL.TenantId = @tenantId");
                DbHelper.AddParameter("@tenantId", condition.TenantId, db, command);
            }
            if (!string.IsNullOrEmpty(condition.Severage) && condition.Severage != "-1")
            {
                sb.Append(" AND EL.Severity = @Severity");
                DbHelper.AddParameter("@Severity", condition.Severage, db, command);
            }
            // Dates are widened to whole days and written back into condition. A FromDate at 14:30
            // becomes 00:00:00 of that day, and a ToDate at 09:00 becomes 23:59:59 of its day, so
            // both end days are fully included. Applying this again to an already rounded value
            // gives the same result.
            if (condition.FromDate != null && condition.ToDate == null)
            {
                condition.FromDate = condition.FromDate.Value.Date.AddHours(00).AddMinutes(00).AddSeconds(00);
                sb.Append(" AND EL.TimeStamp >= @fromDate ");
                DbHelper.AddParameter("@fromDate", condition.FromDate.Value, db, command);
            }
            else if (condition.FromDate == null && condition.ToDate != null)
            {
                condition.ToDate = condition.ToDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                sb.Append(" AND EL.TimeStamp <= @toDate ");
                DbHelper.AddParameter("@toDate", condition.ToDate.Value, db, command);
            }
            else if (condition.FromDate != null && condition.ToDate != null)
            {
                condition.FromDate = condition.FromDate.Value.Date.AddHours(00).AddMinutes(00).AddSeconds(00);
                condition.ToDate = condition.ToDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                sb.Append(" AND EL.TimeStamp >= @fromDate AND EL.TimeStamp <= @toDate ");
                DbHelper.AddParameter("@fromDate", condition.FromDate.Value, db, command);
                DbHelper.AddParameter("@toDate", condition.ToDate.Value, db, command);
            }
            if (!string.IsNullOrEmpty(condition.SearchValue))
            {
                // The value is wrapped in % on both sides, so "disk" matches any text that
                // contains disk. A SearchType other than the four listed adds no filter, even when
                // a value is given.
                string searchPattern = "%" + condition.SearchValue + "%";
                if (condition.SearchType == "Category Name")
                {
                    sb.Append(" AND EC.CategoryName LIKE @searchValue ");
                    // Only one branch can run, so @searchValue is added to the command at most
                    // once.
                    DbHelper.AddParameter("@searchValue", searchPattern, db, command);
                }
                else if (condition.SearchType == "Machine Name")
                {
                    sb.Append(" AND EL.MachineName LIKE @searchValue ");
                    DbHelper.AddParameter("@searchValue", searchPattern, db, command);
                }
                else if (condition.SearchType == "Title")
                {
                    sb.Append(" AND EL.Title LIKE @searchValue ");
                    DbHelper.AddParameter("@searchValue", searchPattern, db, command);
                }
                else if (condition.SearchType == "Message")
                {
                    sb.Append(" AND EL.Message LIKE @searchValue ");
                    DbHelper.AddParameter("@searchValue", searchPattern, db, command);
                }
            }
            // Each id gets its own numbered parameter, so three ids produce
            // IN(@userId0,@userId1,@userId2). A null or empty array adds no user filter.
            if (condition.userIds != null && condition.userIds.Length > 0)
            {
                var userIdParameters = new List<string>();
                for (int index = 0; index < condition.userIds.Length; index++)
                {
                    string parameterName = "@userId" + index;
                    userIdParameters.Add(parameterName);
                    DbHelper.AddParameter(parameterName, condition.userIds[index], db, command);
                }
                sb.Append(" AND EL.UserID IN(" + string.Join(",", userIdParameters) + ")");
            }
            return sb;
        }

        /// <summary>
        /// Get processed entry
        /// </summary>
        /// <param name="dataReader">data reader</param>
        /// <returns>log entry</returns>
        private static CelloLogEntry GetLoggerFromReader(IDataReader dataReader)
        {
            // Columns are read by the names that the paged query returns. String fields go through
            // ToString, which turns a database NULL into an empty string.
            CelloLogEntry celloLogEntry = new CelloLogEntry()
            {
                LogId = DbHelper.ToInt(dataReader, "LogId"),
                TenantId = dataReader["TenantId"].ToString(),
                CategoryName = dataReader["CategoryName"].ToString(),
                EventId = DbHelper.ToInt(dataReader, "EventId"),
                Priority = DbHelper.ToInt(dataReader, "Priority"),
                Severity = dataReader["Severity"].ToString(),
                Title = dataReader["Title"].ToString(),
                Timestamp = DbHelper.ToDateTime(dataReader, "TimeStamp"),
                MachineName = dataReader["MachineName"].ToString(),
                ProcessID = dataReader["ProcessID"].ToString(),
                ProcessName = dataReader["ProcessName"].ToString(),
                Message = dataReader["Message"].ToString(),
                FormattedMessage = dataReader["FormattedMessage"].ToString(),
                UserId = dataReader["UserID"].ToString(),
            };
            return celloLogEntry;
        }

        #region ExceptionSubscription

        /// <summary>
        /// Get ExceptionSubscription
        /// </summary>
        /// <param name="id">ExceptionSubscription id</param>
        /// <returns>ExceptionSubscription</returns>
        public ExceptionSubscription GetExceptionSubscription(Guid id)
        {
            // FirstOrDefault runs the query inside the using block, before the context is
            // disposed. It returns null when no subscription has this id.
            using (var db = new LoggerDbContext(GetConnectionStringName()))
            {
                return db.ExceptionSubscriptions.Where(x => x.Id == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Delete ExceptionSubscription
        /// </summary>
        /// <param name="id">ExceptionSubscription id</param>
        public void DeleteExceptionSubscription(Guid id)
        {
            using (var db = new LoggerDbContext(GetConnectionStringName()))
            {
                // An id that is not found does nothing. Otherwise the entity loaded here is marked
                // Deleted, so SaveChanges issues the delete.
                var entity = db.ExceptionSubscriptions.Where(x => x.Id == id).FirstOrDefault();
                if (entity != null)
                {
                    db.ExceptionSubscriptions.Attach(entity);
                    db.Entry(entity).State = System.Data.Entity.EntityState.Deleted;
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Save ExceptionSubscription
        /// </summary>
        /// <param name="entity">ExceptionSubscription entity</param>
        /// <returns>Exception Subscriptionid</returns>
        public Guid SaveExceptionSubscription(ExceptionSubscription entity)
        {
            using (var db = new LoggerDbContext(GetConnectionStringName()))
            {
                // Guid.Empty marks a new subscription, which gets a fresh id before Add so that
                // the id can be returned. Any other id is attached and marked Modified, so
                // SaveChanges writes every property of the passed object over the stored row.
                if (entity.Id == Guid.Empty)
                {
                    entity.Id = Guid.NewGuid();
                    db.ExceptionSubscriptions.Add(entity);
                }
                else
                {
                    db.ExceptionSubscriptions.Attach(entity);
                    db.Entry(entity).State = System.Data.Entity.EntityState.Modified;
                }
                db.SaveChanges();

                return entity.Id;
            }
        }

        /// <summary>
        /// Get ExceptionSubscriptions
        /// </summary>
        /// <returns>ExceptionSubscriptions</returns>
        public List<ExceptionSubscription> GetExceptionSubscriptions()
        {
            using (var db = new LoggerDbContext(GetConnectionStringName()))
            {
                // ToList loads every subscription, unfiltered and unordered, before the context is
                // disposed.
                return db.ExceptionSubscriptions.ToList();
            }
        }

        #endregion
    }
}
