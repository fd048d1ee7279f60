/*
 * Stores and queries request-level analytics rows in the ProductAnalytics table by building SQL
 * text and sending it through a Database object that CelloDbFactory creates under one fixed
 * connection-string name. Each public operation follows the same path. A static helper puts the
 * SQL and its parameters into a DbCommand, the public method runs it in a sync or async form, and
 * reader helpers map the rows into model objects. Searches run a paged row query and then an
 * aggregate query, and the aggregate totals are written back onto the caller's condition object.
 * Trial reports build a chain of temp tables in one batch and return one page plus a total read
 * from an output parameter. Usage reports group hit counts by period.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Text.RegularExpressions;

using System.Threading.Tasks;

using NorbeVex.DAL.ProductAnalytics;
using NorbeVex.Model;
using NorbeVex.Model.ProductAnalytics;

using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.SqlDAL.ProductAnalytics
{
    using ProductAnalytics = NorbeVex.Model.ProductAnalytics.ProductAnalytics;

    /// <summary>
    /// Implements IProductAnalyticsDAL and declares no fields. Each public call creates its own
    /// Database and DbCommand through the static helpers, so calls share no state.
    /// </summary>
    public class ProductAnalyticsDAL : IProductAnalyticsDAL
    {

        #region Public API

        /// <summary>
        /// Inserts one row asynchronously and writes the generated key back onto the object passed
        /// in. Convert.ToString turns a null scalar into an empty string. The synchronous
        /// AddProductAnalytics instead calls ToString on the scalar directly.
        /// </summary>
        public async Task AddProductAnalyticsAsync(ProductAnalytics productAnalytics)
        {
            Database db;
            DbCommand command;
            GetPreparedCommand(productAnalytics, out db, out command);
            // The INSERT has an OUTPUT Inserted.ProductAnalytics_Id clause, so the statement
            // returns a one-row result and the scalar is the new row's key.
            var identifier = await db.ExecuteScalarAsync(command);
            ((BaseEntity)productAnalytics).Identifier = productAnalytics.Id = Convert.ToString(identifier);

        }

        static void GetPreparedCommand(ProductAnalytics productAnalytics, out Database db, out DbCommand command)
        {
            // ROWLOCK is a SQL Server table hint that asks for row-level locks while inserting.
            StringBuilder query = new StringBuilder("INSERT INTO ProductAnalytics WITH (ROWLOCK)");
            query.Append(@"(ProductAnalytics_UserId, ProductAnalytics_TenantId, ");
            query.Append(
                @" ProductAnalytics_Controller, ProductAnalytics_Action, ProductAnalytics_TimeStamp, ");
            query.Append(
                @" ProductAnalytics_BrowserData, ProductAnalytics_MachineName, ProductAnalytics_RequestMethod, ");
            query.Append(
                @" ProductAnalytics_RequestMode, ProductAnalytics_Exception, ProductAnalytics_Url, ");
            query.Append(
                @" ProductAnalytics_ResponseLength, ProductAnalytics_ResponseCode, ProductAnalytics_ResponseDescription, ProductAnalytics_CreatedOn, ");
            query.Append(
                @" ProductAnalytics_CreatedBy, ProductAnalytics_Status,ProductAnalytics_UserIP,ProductAnalytics_SessionID) ");
            // OUTPUT sits between the column list and VALUES, which is the position SQL Server
            // requires for an INSERT.
            query.Append(
                @" OUTPUT Inserted.ProductAnalytics_Id VALUES (@userid,@tenantId,@controllerName,@actionName,@timestamp,@browserData,@machineData,@requestType,");
            query.Append(
                @" @requestMode,@exception,@filepath,@responseLength,@responseCode,@responseDesc,@createdOn,@createdBy,");
            query.Append(@" @status,@userip,@sessionid )");

            // The command comes from the database's own provider factory, so the command and its
            // parameters belong to the same provider as the connection that will run them.
            db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            command = db.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // Each placeholder in the text needs exactly one parameter added here. AddParameter
            // turns any null property into DBNull, so an absent value such as ExceptionDetails is
            // stored as NULL.
            AddParameter("@controllerName", productAnalytics.ControllerName, db, command);
            AddParameter("@actionName", productAnalytics.ActionName, db, command);
            AddParameter("@userid", productAnalytics.UserId, db, command);
            AddParameter("@browserData", productAnalytics.BrowserDetails, db, command);
            AddParameter("@requestType", productAnalytics.RequestMethod, db, command);
            AddParameter("@machineData", productAnalytics.MachineName, db, command);
            AddParameter("@requestMode", productAnalytics.RequestMode, db, command);
            AddParameter("@exception", productAnalytics.ExceptionDetails, db, command);
            AddParameter("@responseLength", productAnalytics.ResponseLength, db, command);
            AddParameter("@responseCode", productAnalytics.ResponseStatusCode, db, command);
            AddParameter("@responseDesc", productAnalytics.ResponseDescription, db, command);
            AddParameter("@filepath", productAnalytics.CurrentUrl, db, command);
            
            // TimeStamp and CreatedOn are both stored. The search and aggregate queries treat the
            // gap between these two columns as the response time.
            AddParameter("@timestamp", productAnalytics.TimeStamp, db, command);
            AddParameter("@tenantId", productAnalytics.TenantId, db, command);
            AddParameter("@createdBy", productAnalytics.CreatedBy, db, command);
            AddParameter("@createdOn", productAnalytics.CreatedOn, db, command);
            AddParameter("@userip", productAnalytics.IPAddress, db, command);
            AddParameter("@status", productAnalytics.Status, db, command);
            AddParameter("@sessionid", productAnalytics.SessionId, db, command);
        }

        /// <summary>
        /// Inserts product analytics information
        /// </summary>
        /// <param name="productAnalytics">Product analytics info</param>
        public void AddProductAnalytics(ProductAnalytics productAnalytics)
        {
            Database db;
            DbCommand command;

            // Uses the same command builder as the async insert, so both variants write exactly
            // the same columns and parameters.
            GetPreparedCommand(productAnalytics, out db, out command);

            ((BaseEntity)productAnalytics).Identifier = productAnalytics.Id = db.ExecuteScalar(command).ToString();
        }

        /// <summary>
        /// Search product analytics information
        /// </summary>
        /// <param name="condition">Search condition</param>
        /// <returns>Product Analytics collection</returns>
        public async Task<Dictionary<string, ProductAnalytics>> SearchAsync(ProductAnalyticsSearchCondition condition)
        {
            Database db;
            DbCommand command;

            StringBuilder query;

            // PrepareSearchCommand also rewrites SortString, SortDirection, FromDate and ToDate on
            // the condition object. The caller sees those normalized values after the search
            // returns.
            PrepareSearchCommand(condition, out query, out db, out command);

            // Rows are keyed by their ProductAnalytics_Id text. Dictionary.Add throws
            // ArgumentException if two rows produce the same Id.
            Dictionary<string, ProductAnalytics> productAnalyticsCollection = new Dictionary<string, ProductAnalytics>();
            // This reader is disposed before the aggregate command runs on the same Database.
            using (var dataReader = await db.ExecuteReaderAsync(command))
            {
                while (await dataReader.ReadAsync())
                {
                    var productAnalytics = GetProductAnalyticsFromReader(dataReader);
                    productAnalyticsCollection.Add(productAnalytics.Id, productAnalytics);
                }
            }

            DbCommand tCmd;
            StringBuilder Tquery;
            // The aggregate is a second command on the same Database. GetSearchQuery runs again
            // for it, so it gets its own copies of the filter parameters and covers every matching
            // row, not just the current page. This second call sees dates the first call already
            // normalized, and normalizing them again gives the same bounds.
            PrepareSearchAggregateQuery(condition, out Tquery, db, out tCmd);
            
            using (var dataReader = await db.ExecuteReaderAsync(tCmd))
            {
                while (await dataReader.ReadAsync())
                {
                    // The aggregate query has no GROUP BY, so it returns one row. Its three values
                    // overwrite TotalCount, AvgResponseTime and AvgPageSize on the condition.
                    // ISNULL makes the averages 0 when no rows match, so the parses get numbers.
                    condition.TotalCount = int.Parse(dataReader["totCount"].ToString());
                    condition.AvgResponseTime = decimal.Parse(dataReader["avgResponseTime"].ToString());
                    condition.AvgPageSize = decimal.Parse(dataReader["avgPageSize"].ToString());
                }
            }
            
            // Only the page rows are returned. The totals reach the caller through the condition
            // object.
            return productAnalyticsCollection;
        }

        /// <summary>
        /// Search product analytics information
        /// </summary>
        /// <param name="condition">Search condition</param>
        /// <returns>Product Analytics collection</returns>
        public Dictionary<string, ProductAnalytics> Search(ProductAnalyticsSearchCondition condition)
        {
            Database db;
            DbCommand command;

            StringBuilder query;

            // Same steps as SearchAsync but with blocking calls: first the paged rows, then the
            // aggregate totals written onto the condition.
            PrepareSearchCommand(condition, out query, out db, out command);

            Dictionary<string, ProductAnalytics> productAnalyticsCollection = new Dictionary<string, ProductAnalytics>();
            using (var dataReader = db.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    var productAnalytics = GetProductAnalyticsFromReader(dataReader);
                    productAnalyticsCollection.Add(productAnalytics.Id, productAnalytics);
                }
            }

            DbCommand tCmd;
            StringBuilder Tquery;
            PrepareSearchAggregateQuery(condition, out Tquery, db, out tCmd);
            
            using (var dataReader = db.ExecuteReader(tCmd))
            {
                while (dataReader.Read())
                {
                    condition.TotalCount = int.Parse(dataReader["totCount"].ToString());
                    condition.AvgResponseTime = decimal.Parse(dataReader["avgResponseTime"].ToString());
                    condition.AvgPageSize = decimal.Parse(dataReader["avgPageSize"].ToString());
                }
            }
            
            return productAnalyticsCollection;
        }

        /// <summary>
        /// Builds the totals query over the same filters as the paged search. It computes the row
        /// count, the average gap in whole seconds between TimeStamp and CreatedOn, and the average
        /// ResponseLength after integer division by 1024. The division happens before the CAST, so
        /// a length of 3000 counts as 2 and 1500 as 1. The Database comes from the caller rather
        /// than being created here.
        /// </summary>
        static void PrepareSearchAggregateQuery(ProductAnalyticsSearchCondition condition, out StringBuilder query,  Database db, out DbCommand tCmd)
        {
            tCmd = db.DbProviderFactory.CreateCommand();
            query = new StringBuilder("SELECT COUNT(ProductAnalytics_Id) totCount, ISNULL(AVG(CAST( DATEDIFF(SECOND, pd.productAnalytics_timestamp, productAnalytics_createdon)  AS DECIMAL(18,2))),0) avgresponseTime,ISNULL(AVG(CAST( (productAnalytics_ResponseLength/1024)  AS DECIMAL(18,2))),0) avgPageSize     FROM ProductAnalytics pd");
            // The WHERE starts with the status test, so every fragment from GetSearchQuery can
            // begin with AND.
            query.Append(" WHERE ProductAnalytics_Status = @status ");

            query.Append(GetSearchQuery(db, tCmd, condition));

            tCmd.CommandText = query.ToString();

            tCmd.CommandType = CommandType.Text;
            // @status is bound to true, so only rows with the Status flag set are counted. The row
            // search binds the same value.
            AddParameter("@status", true, db, tCmd);
        }

        /// <summary>
        /// Builds the paged row query. An inner SELECT returns every column plus a ResponseTime
        /// column in milliseconds, filtered by GetSearchQuery. That query is wrapped in a CTE that
        /// numbers rows in the chosen sort order, and the outer SELECT keeps one page. Sort column
        /// and direction go into the SQL text as literals rather than parameters, so they are
        /// checked and replaced by defaults first.
        /// </summary>
        static void PrepareSearchCommand(ProductAnalyticsSearchCondition condition,
            out StringBuilder query, out Database db, out DbCommand command)
        {
            // NOLOCK lets this read run without waiting on locks held by writers, such as the
            // ROWLOCK insert above.
            query = new StringBuilder("select *,DATEDIFF(MS,productAnalytics_timestamp, productAnalytics_createdon) ResponseTime FROM ProductAnalytics WITH (NOLOCK)");
            query.Append(" WHERE ProductAnalytics_Status = @status ");

            db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            command = db.DbProviderFactory.CreateCommand();

            // @status and the filter parameters attach to the command itself, so they still apply
            // to the inner SELECT after the text is wrapped in the CTE below.
            AddParameter("@status", true, db, command);

            query.Append(GetSearchQuery(db, command, condition));
            // A sort string that is empty, or that contains anything other than letters, digits,
            // underscore, dot or square brackets, becomes ProductAnalytics_TimeStamp. For example,
            // "ProductAnalytics_Url" is kept, but "Url desc" falls back because of the space. The
            // result is written back to the condition.
            condition.SortString = string.IsNullOrEmpty(condition.SortString)
                || !Regex.IsMatch(condition.SortString, @"^[A-Za-z0-9_\.\[\]]+$") ? 
                "ProductAnalytics_TimeStamp" : condition.SortString;
            // Only ASC or DESC, in any case and with surrounding spaces ignored, is accepted;
            // anything else, including empty, becomes DESC. An accepted value is kept with its
            // original spacing and case. With the default sort column, DESC lists the latest
            // timestamps first.
            condition.SortDirection = string.IsNullOrEmpty(condition.SortDirection)
                || !(condition.SortDirection.Trim().Equals("ASC", StringComparison.OrdinalIgnoreCase)
                    || condition.SortDirection.Trim().Equals("DESC", StringComparison.OrdinalIgnoreCase)) ?
                "DESC" : condition.SortDirection;
            // The filtered query becomes the body of CTE rs, and ROW_NUMBER numbers its rows from
            // 1 in the chosen order. For example, SortString ProductAnalytics_Url with direction
            // ASC produces OVER(ORDER BY ProductAnalytics_Url ASC).
            query = new StringBuilder(
            string.Format("WITH rs as (SELECT ROW_NUMBER() OVER(ORDER BY {0} {1}) as rowNo, q.* FROM ( {2} ) as q"
            + ")", condition.SortString, condition.SortDirection, query.ToString()));
            query.Append(" SELECT * FROM rs");

            // Paging applies only when Offset is zero or more and PageSize is positive; otherwise
            // every matching row is returned. Offset is used directly as the first row number, so
            // Offset 21 with PageSize 10 gives rows 21 to 30.
            if (condition.Offset >= 0 && condition.PageSize > 0)
            {
                query.Append(" WHERE rowNo BETWEEN @recordStart AND @recordEnd");

                AddParameter("@recordStart", condition.Offset, db, command, System.Data.ParameterDirection.Input);
                AddParameter("@recordEnd", condition.Offset + (condition.PageSize - 1), db, command, System.Data.ParameterDirection.Input);
            }

            // The text is assigned only after wrapping and paging, so the parameters added earlier
            // match placeholders in the final text.
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;
        }
        
        public int Delete(string tenantId, string userId, DateTime? FromDate,
            DateTime? ToDate)
        {
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = db.DbProviderFactory.CreateCommand();
            StringBuilder query = new StringBuilder("DELETE FROM ProductAnalytics");
            query.Append(@" WHERE ProductAnalytics_Status = @status AND ProductAnalytics_TenantId = @tenantId ");
            // A null or empty userId adds no user filter, so matching rows of every user in the
            // tenant are deleted.
            if (!string.IsNullOrEmpty(userId))
            {
                query.Append(" AND ProductAnalytics_UserId = @userId");
                AddParameter("@userId", userId, db, command);
            }

            // The three branches cover from-only, to-only and both. With neither date, no time
            // filter is added and every matching row of the tenant, or of the user if one was
            // given, is deleted. Unlike the search, these bounds are used as given, without being
            // moved to the start or end of a day.
            if (FromDate.HasValue && !ToDate.HasValue)
            {
                query.Append(" AND ProductAnalytics_TimeStamp >= @fromDate");
                AddParameter("@fromDate", FromDate.Value, db, command);
            }
            else if (!FromDate.HasValue && ToDate.HasValue)
            {
                query.Append(" AND ProductAnalytics_TimeStamp <= @toDate");
                AddParameter("@toDate", ToDate.Value, db, command);
            }
            else if (FromDate.HasValue && ToDate.HasValue)
            {
                query.Append(" AND ProductAnalytics_TimeStamp >= @fromDate AND ProductAnalytics_TimeStamp <= @toDate");
                AddParameter("@fromDate", FromDate.Value, db, command);
                AddParameter("@toDate", ToDate.Value, db, command);
            }

            command.CommandText = query.ToString();

            command.CommandType = CommandType.Text;
            AddParameter("@tenantId", tenantId, db, command);
            AddParameter("@status", true, db, command);

            // A non-null scalar from the DELETE batch is parsed as an int, and a null scalar gives
            // 0.
            object recordCount = db.ExecuteScalar(command);
            if(recordCount != null)
                return int.Parse(recordCount.ToString());

            return 0;
        }

        public HotTrialSearchResult GetHotTrials(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition)
        {
            Database db;
            DbCommand command;
            PrepareHotTrialCommand(TenantTrialList, searchCondition, out db, out command);

            List<ProductAnalyticsTrial> itemList = new List<ProductAnalyticsTrial>();

            using (var dataReader = db.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // GetProductAnalyticsTrialFromReader maps columns by alias, so an alias
                    // renamed in the page query must be renamed there too.
                    var record = GetProductAnalyticsTrialFromReader(dataReader);
                    itemList.Add(record);
                }
            }

            // @totalCount is read only after the reader is disposed. Providers such as SqlClient
            // fill in output parameter values only after the result set has been consumed.
            return new HotTrialSearchResult { Items = itemList, TotalCount = Convert.ToInt32(command.Parameters["@totalCount"].Value) };
        }

        /// <summary>
        /// Async form of GetHotTrials, with the same command, row mapping and output-parameter
        /// read.
        /// </summary>
        public async Task<HotTrialSearchResult> GetHotTrialsAsync(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition)
        {
            Database db;
            DbCommand command;
            PrepareHotTrialCommand(TenantTrialList, searchCondition, out db, out command);

            List<ProductAnalyticsTrial> itemList = new List<ProductAnalyticsTrial>();

            using (var dataReader = await db.ExecuteReaderAsync(command))
            {
                while (await dataReader.ReadAsync())
                {
                    var record = GetProductAnalyticsTrialFromReader(dataReader);
                    itemList.Add(record);
                }
            }

            return new HotTrialSearchResult { Items = itemList, TotalCount = Convert.ToInt32(command.Parameters["@totalCount"].Value) };
        }

        static void PrepareHotTrialCommand(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition, out Database db, out DbCommand command)
        {
            StringBuilder query = new StringBuilder(" CREATE TABLE #TenantDetails(TenantId uniqueIdentifier, TrialStart DateTime, TrialEnd DateTime) ");

            // Each trial becomes a literal INSERT. Single quotes in TenantId are doubled so the
            // value stays inside its quotes, and a null TenantId becomes an empty quoted literal.
            // The dates are written in string.Format's default DateTime text for the current
            // culture, which SQL Server then converts. An empty list leaves #TenantDetails empty,
            // so the page is empty and the count is 0.
            foreach (var item in TenantTrialList)
            {
                query.Append(String.Format(" INSERT INTO #TenantDetails VALUES ('{0}','{1}', '{2}') ", item.TenantId == null ? null : item.TenantId.Replace("'", "''"), item.TrialFromDate, item.TrialToDate));
            }

            // #ActiveTenantIds keeps each listed tenant that has analytics rows, with its latest
            // TimeStamp as LastActivity. When SinceLastActivity is non-zero, only rows created on
            // or after @CurDate minus that many days count. Because @CurDate is now plus one day,
            // SinceLastActivity 7 keeps rows created from six days before now onward.
            query.Append(" CREATE TABLE #ActiveTenantIds(TenantId uniqueIdentifier, LastActivity DATETIME)  INSERT INTO #ActiveTenantIds" +
                " SELECT ProductAnalytics_TenantId,MAX(ProductAnalytics_TimeStamp) FROM ProductAnalytics PA " +
                " JOIN #TenantDetails TIds ON TIds.TenantId = PA.ProductAnalytics_TenantId " + 
                ((searchCondition.SinceLastActivity != 0) ? string.Format(" WHERE ProductAnalytics_CreatedOn >= " +
                        " DATEADD(d, -{0}, @CurDate) ", searchCondition.SinceLastActivity) : "") +
                " GROUP BY ProductAnalytics_TenantId ");

            // #TenantAverageHits counts every ProductAnalytics row of each active tenant, with no
            // date limit. The decimal column keeps the later division by UsedDays fractional.
            query.Append(" CREATE TABLE #TenantAverageHits(TenantId uniqueIdentifier, TotalHit decimal(18,2)) INSERT INTO #TenantAverageHits " +
                " SELECT  "+
                "  PA.ProductAnalytics_TenantId, COUNT(PA.ProductAnalytics_TenantId) FROM ProductAnalytics PA " +
                " JOIN #ActiveTenantIds TIds ON TIds.TenantId = PA.ProductAnalytics_TenantId " +
                " GROUP BY ProductAnalytics_TenantId  ");

            // #TenantUserCount counts distinct user ids per active tenant, and a NULL user id is
            // not counted. The LEFT JOINs to UserDetails and Membership neither filter rows nor
            // add columns. COUNT(DISTINCT) is unaffected by any row repetition those joins cause.
            query.Append(" CREATE TABLE #TenantUserCount(TenantId uniqueIdentifier, UserCount int) " +
                "  INSERT INTO #TenantUserCount SELECT pd.ProductAnalytics_TenantId, COUNT(DISTINCT(ProductAnalytics_UserId)) FROM ProductAnalytics pd " +
                " JOIN #ActiveTenantIds on #ActiveTenantIds.TenantId "+
                " = pd.ProductAnalytics_TenantId LEFT JOIN UserDetails ud "+
                " ON User_UserId = pd.ProductAnalytics_UserId" +
                " LEFT JOIN Membership m ON m.Membership_Id = ud.User_MembershipId"+
                " GROUP BY ProductAnalytics_TenantId ");

            // #TenantUsage counts the distinct calendar days on which each active tenant had
            // activity. CreatedOn is converted with style 101 to mm/dd/yyyy text, grouped once per
            // tenant and day, and then counted. Ten rows spread over three different days give
            // UsedDays 3.
            query.Append(" CREATE TABLE #TenantUsage (TenantId uniqueIdentifier, UsedDays int) " +
            " INSERT INTO #TenantUsage SELECT A.ProductAnalytics_TenantId,COUNT(A.[DATE]) " + 
            " FROM ( SELECT ProductAnalytics_TenantId, CONVERT(VARCHAR(10), ProductAnalytics_CreatedOn, 101) AS [DATE] "+
            " FROM   ProductAnalytics "+
            " JOIN   #ActiveTenantIds ON ProductAnalytics.ProductAnalytics_TenantId = #ActiveTenantIds.TenantId"+
            @" GROUP BY ProductAnalytics_TenantId, CONVERT(VARCHAR(10), ProductAnalytics_CreatedOn, 101)
             ) A "+
            " GROUP BY A.ProductAnalytics_TenantId ");

            // This SELECT only assigns the filtered row count to @totalCount and returns no result
            // set, so the reader's first result is the page query. AvgHits is TotalHit divided by
            // UsedDays. TrialDays is the day count from TrialStart to @CurDate, floored at 0 for
            // trials that start later. Frequency is UsedDays divided by TrialDays, times 100. For
            // example, UsedDays 5 with TrialStart ten days before @CurDate gives Frequency 50.00.
            query.Append(" SELECT  @totalCount=count(*) FROM ( "+
            "SELECT ROW_NUMBER() OVER(ORDER BY tab.Tenant_Name ASC)"+
            " AS rowNo,tab.* FROM "+
            " (SELECT "+
            "TD.TenantId, " +
            "ted.Tenant_Name, " +
            "TD.TrialStart, "+
            "TD.TrialEnd,"+
            "TAH.TotalHit,"+
            "(TAH.TotalHit/ TU.UsedDays) AvgHits,"+
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE DATEDIFF(DAY, TD.TrialStart, @CurDate) END "+
            "TrialDays,"+
            "TU.UsedDays," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE ((TU.UsedDays/cast((DATEDIFF(DAY, TD.TrialStart, @CurDate)) as decimal(18,2))) * 100) END "+
            "Frequency," +
            "TUC.UserCount "+
            "FROM #TenantDetails " +
            " TD " +
            "JOIN #ActiveTenantIds AT  " +
            "ON AT.TenantId = TD.TenantId " +
            "JOIN " +
            "TenantDetails TED  " +
            "ON ted.Tenant_Code =  TD.TenantId " +
            "LEFT JOIN #TenantAverageHits TAH" +
            "  ON TAH.TenantId = TD.TenantId " +
            "LEFT JOIN #TenantUsage TU   " +
            "ON TU.TenantId = TD.TenantId" +
            " LEFT JOIN #TenantUserCount TUC "+
            "ON  TUC.TenantId  = AT.TenantId " +
            " )tab " +
    GetConditionQuery(searchCondition) + " "+
    ") RESULT ");

            // The page query repeats the derived SELECT, adds AT.LastActivity, numbers rows by
            // Tenant_Name ascending and keeps rows @recordStart to @recordEnd. Column or join
            // changes must be made in both copies so the count matches the pages.
            query.Append(" SELECT * FROM ( "+
            "SELECT ROW_NUMBER() OVER(ORDER BY tab.Tenant_Name ASC)"+
            " AS rowNo,tab.* FROM "+
            " (SELECT "+
            "TD.TenantId, " +
            "ted.Tenant_Name, " +
            "TD.TrialStart, " +
            "TD.TrialEnd,"+
            "TAH.TotalHit,"+
            "(TAH.TotalHit/ TU.UsedDays) AvgHits,"+
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE DATEDIFF(DAY, TD.TrialStart, @CurDate) END "+
            "TrialDays,"+
            "TU.UsedDays," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE ((TU.UsedDays/cast((DATEDIFF(DAY, TD.TrialStart, @CurDate)) as decimal(18,2))) * 100) END "+
            "Frequency," +
            "TUC.UserCount," +
            "AT.LastActivity "+
            "FROM #TenantDetails " +
            " TD " +
            "JOIN #ActiveTenantIds AT  " +
            "ON AT.TenantId = TD.TenantId " +
            "JOIN " +
            "TenantDetails TED  " +
            "ON ted.Tenant_Code =  TD.TenantId " +
            "LEFT JOIN #TenantAverageHits TAH" +
            "  ON TAH.TenantId = TD.TenantId " +
            "LEFT JOIN #TenantUsage TU   " +
            "ON TU.TenantId = TD.TenantId" +
            " LEFT JOIN #TenantUserCount TUC "+
            "ON  TUC.TenantId  = AT.TenantId " +
            " )tab " +
    GetConditionQuery(searchCondition) + " "+
    ") RESULT WHERE RESULT.rowNo BETWEEN @recordStart AND @recordEnd  ");

            // The five temp tables created above are dropped in the same batch, after both result
            // queries have run.
            query.Append(" DROP TABLE #TenantAverageHits "+
            "DROP TABLE #ActiveTenantIds DROP TABLE #TenantDetails "+
              " DROP TABLE #TenantUsage  DROP TABLE #TenantUserCount ");

            db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            command = db.DbProviderFactory.CreateCommand();
            // PageNo counts from 1: recordStart = PageNo*PageSize - (PageSize-1) and recordEnd =
            // PageNo*PageSize. PageNo 3 with PageSize 10 gives rows 21 to 30, and PageNo 1 gives
            // rows 1 to 10.
            var recordStart = searchCondition.PageNo * searchCondition.PageSize - (searchCondition.PageSize - 1);
            var recordEnd = searchCondition.PageNo * searchCondition.PageSize;
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@recordStart", recordStart, db, command);
            AddParameter("@recordEnd", recordEnd, db, command);
            // @CurDate is the current local time plus one day. It drives both the activity window
            // and TrialDays, so a trial that starts today has TrialDays 1.
            AddParameter("@CurDate", DateTime.Now.AddDays(1), db, command);
            // @totalCount is InputOutput with a starting value of 0. The batch overwrites it, and
            // the caller reads it after closing the reader.
            AddParameter("@totalCount", 0, db, command, ParameterDirection.InputOutput);

        }

        /// <summary>
        /// Same reading pattern as GetHotTrials, but uses PrepareCustomerNeedingAttentionCommand,
        /// whose batch stores the current time as each tenant's trial end.
        /// </summary>
        public HotTrialSearchResult GetCustomerNeedAttention(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition)
        {
            Database db;
            DbCommand command;
            PrepareCustomerNeedingAttentionCommand(TenantTrialList, searchCondition, out db, out command);

            List<ProductAnalyticsTrial> itemList = new List<ProductAnalyticsTrial>();

            using (var dataReader = db.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    var record = GetProductAnalyticsTrialFromReader(dataReader);
                    itemList.Add(record);
                }
            }

            return new HotTrialSearchResult { Items = itemList, TotalCount = Convert.ToInt32(command.Parameters["@totalCount"].Value) };
        }
        
        /// <summary>
        /// Async form of GetCustomerNeedAttention, with the same command, row mapping and
        /// output-parameter read.
        /// </summary>
        public async Task<HotTrialSearchResult> GetCustomerNeedAttentionAsync(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition)
        {
            Database db;
            DbCommand command;
            PrepareCustomerNeedingAttentionCommand(TenantTrialList, searchCondition, out db, out command);

            List<ProductAnalyticsTrial> itemList = new List<ProductAnalyticsTrial>();

            using (var dataReader = await db.ExecuteReaderAsync(command))
            {
                while (await dataReader.ReadAsync())
                {
                    var record = GetProductAnalyticsTrialFromReader(dataReader);
                    itemList.Add(record);
                }
            }

            return new HotTrialSearchResult { Items = itemList, TotalCount = Convert.ToInt32(command.Parameters["@totalCount"].Value) };
        }
        
        static void PrepareCustomerNeedingAttentionCommand(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition, out Database db, out DbCommand command)
        {
            StringBuilder query = new StringBuilder(" CREATE TABLE #TenantDetails(TenantId uniqueIdentifier, TrialStart DateTime, TrialEnd DateTime) ");

            // curDate is captured once, so every inserted row gets the same TrialEnd. It is
            // DateTime.Now, while @CurDate below is one day later.
            var curDate = DateTime.Now;

            foreach (var item in TenantTrialList)
            {
                query.Append(String.Format(" INSERT INTO #TenantDetails VALUES ('{0}','{1}', '{2}') ", item.TenantId == null ? null : item.TenantId.Replace("'", "''"), item.TrialFromDate, curDate));
            }

            query.Append(" CREATE TABLE #ActiveTenantIds(TenantId uniqueIdentifier, LastActivity DATETIME) "+

              " INSERT INTO #ActiveTenantIds" +
                " SELECT ProductAnalytics_TenantId,MAX(ProductAnalytics_TimeStamp) FROM ProductAnalytics PA " +
                " JOIN #TenantDetails TIds ON TIds.TenantId = PA.ProductAnalytics_TenantId " +
                ((searchCondition.SinceLastActivity != 0) ? string.Format(" WHERE ProductAnalytics_CreatedOn >= " +
                        " DATEADD(d, -{0}, @CurDate) ", searchCondition.SinceLastActivity) : "") +
                " GROUP BY ProductAnalytics_TenantId ");

            query.Append(" CREATE TABLE #TenantAverageHits(TenantId uniqueIdentifier, TotalHit decimal(18,2)) INSERT INTO #TenantAverageHits " +
                " SELECT  "+
                "  PA.ProductAnalytics_TenantId, COUNT(PA.ProductAnalytics_TenantId) FROM ProductAnalytics PA " +
                " JOIN #ActiveTenantIds TIds ON TIds.TenantId = PA.ProductAnalytics_TenantId " +
                " GROUP BY ProductAnalytics_TenantId  ");

            query.Append(" CREATE TABLE #TenantUserCount(TenantId uniqueIdentifier, UserCount int) " +
                "  INSERT INTO #TenantUserCount SELECT pd.ProductAnalytics_TenantId, COUNT(DISTINCT(ProductAnalytics_UserId)) FROM ProductAnalytics pd " +
                " JOIN #ActiveTenantIds on #ActiveTenantIds.TenantId " +
                " = pd.ProductAnalytics_TenantId LEFT JOIN UserDetails ud " +
                " ON User_UserId = pd.ProductAnalytics_UserId" +
                " LEFT JOIN Membership m ON m.Membership_Id = ud.User_MembershipId" +
                " GROUP BY ProductAnalytics_TenantId ");

            query.Append(" CREATE TABLE #TenantUsage (TenantId uniqueIdentifier, UsedDays int) " +
            " INSERT INTO #TenantUsage SELECT A.ProductAnalytics_TenantId,COUNT(A.[DATE]) " + 
            " FROM ( SELECT ProductAnalytics_TenantId, CONVERT(VARCHAR(10), ProductAnalytics_CreatedOn, 101) AS [DATE] "+
            " FROM   ProductAnalytics "+
            " JOIN   #ActiveTenantIds ON ProductAnalytics.ProductAnalytics_TenantId = #ActiveTenantIds.TenantId"+
            @" GROUP BY ProductAnalytics_TenantId, CONVERT(VARCHAR(10), ProductAnalytics_CreatedOn, 101)
             ) A "+
            " GROUP BY A.ProductAnalytics_TenantId ");

            query.Append(" SELECT  @totalCount=count(*) FROM ( " +
            "SELECT ROW_NUMBER() OVER(ORDER BY tab.Tenant_Name ASC)" +
            " AS rowNo,tab.* FROM " +
            " (SELECT " +
            "TD.TenantId, " +
            "ted.Tenant_Name, " +
            "TD.TrialStart, " +
            "TD.TrialEnd," +
            "TAH.TotalHit," +
            "(TAH.TotalHit/ TU.UsedDays) AvgHits," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE DATEDIFF(DAY, TD.TrialStart, @CurDate) END " +
            "TrialDays," +
            "TU.UsedDays," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE ((TU.UsedDays/cast((DATEDIFF(DAY, TD.TrialStart, @CurDate)) as decimal(18,2))) * 100) END " +
            "Frequency," +
            "TUC.UserCount " +
            "FROM #TenantDetails " +
            " TD " +
            "JOIN #ActiveTenantIds AT  " +
            "ON AT.TenantId = TD.TenantId " +
            "JOIN " +
            "TenantDetails TED  " +
            "ON ted.Tenant_Code =  TD.TenantId " +
            "LEFT JOIN #TenantAverageHits TAH" +
            "  ON TAH.TenantId = TD.TenantId " +
            "LEFT JOIN #TenantUsage TU   " +
            "ON TU.TenantId = TD.TenantId" +
            " LEFT JOIN #TenantUserCount TUC " +
            "ON  TUC.TenantId  = AT.TenantId " +
            " )tab " +
    GetConditionQuery(searchCondition) + " " +
    ") RESULT ");

            query.Append(" SELECT * FROM ( " +
            "SELECT ROW_NUMBER() OVER(ORDER BY tab.Tenant_Name ASC)" +
            " AS rowNo,tab.* FROM " +
            " (SELECT " +
            "TD.TenantId, " +
            "ted.Tenant_Name, " +
            "TD.TrialStart, " +
            "TD.TrialEnd," +
            "TAH.TotalHit," +
            "(TAH.TotalHit/ TU.UsedDays) AvgHits," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE DATEDIFF(DAY, TD.TrialStart, @CurDate) END " +
            "TrialDays," +
            "TU.UsedDays," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE ((TU.UsedDays/cast((DATEDIFF(DAY, TD.TrialStart, @CurDate)) as decimal(18,2))) * 100) END " +
            "Frequency," +
            "TUC.UserCount," +
            "AT.LastActivity " +
            "FROM #TenantDetails " +
            " TD " +
            "JOIN #ActiveTenantIds AT  " +
            "ON AT.TenantId = TD.TenantId " +
            "JOIN " +
            "TenantDetails TED  " +
            "ON ted.Tenant_Code =  TD.TenantId " +
            "LEFT JOIN #TenantAverageHits TAH" +
            "  ON TAH.TenantId = TD.TenantId " +
            "LEFT JOIN #TenantUsage TU   " +
            "ON TU.TenantId = TD.TenantId" +
            " LEFT JOIN #TenantUserCount TUC " +
            "ON  TUC.TenantId  = AT.TenantId " +
            " )tab " +
    GetConditionQuery(searchCondition) + " " +
    ") RESULT WHERE RESULT.rowNo BETWEEN @recordStart AND @recordEnd  ");

            query.Append(" DROP TABLE #TenantAverageHits " +
            "DROP TABLE #ActiveTenantIds DROP TABLE #TenantDetails " +
              " DROP TABLE #TenantUsage  DROP TABLE #TenantUserCount ");

            db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            command = db.DbProviderFactory.CreateCommand();
            var recordStart = searchCondition.PageNo * searchCondition.PageSize - (searchCondition.PageSize - 1);
            var recordEnd = searchCondition.PageNo * searchCondition.PageSize;
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // Page bounds follow the same 1-based arithmetic as the hot-trial report; PageNo 2
            // with PageSize 25 gives rows 26 to 50.
            AddParameter("@recordStart", recordStart, db, command);
            AddParameter("@recordEnd", recordEnd, db, command);
            AddParameter("@CurDate", DateTime.Now.AddDays(1), db, command);
            AddParameter("@totalCount", 0, db, command, ParameterDirection.InputOutput);

        }


        public async Task<HotTrialSearchResult> GetTrialsNeedAttentionAsync(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition)
        {
            Database db;
            DbCommand command;
            PrepareTrialsNeedingAttentionCommand(TenantTrialList, searchCondition, out db, out command);

            List<ProductAnalyticsTrial> itemList = new List<ProductAnalyticsTrial>();

            using (var dataReader = await db.ExecuteReaderAsync(command))
            {
                while (await dataReader.ReadAsync())
                {
                    var record = GetProductAnalyticsTrialFromReader(dataReader);
                    itemList.Add(record);
                }
            }

            return new HotTrialSearchResult { Items = itemList, TotalCount = Convert.ToInt32(command.Parameters["@totalCount"].Value) };
        }
        
        /// <summary>
        /// Blocking form of GetTrialsNeedAttentionAsync over the same command.
        /// </summary>
        public HotTrialSearchResult GetTrialsNeedAttention(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition)
        {
            Database db;
            DbCommand command;
            PrepareTrialsNeedingAttentionCommand(TenantTrialList, searchCondition, out db, out command);

            List<ProductAnalyticsTrial> itemList = new List<ProductAnalyticsTrial>();

            using (var dataReader = db.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    var record = GetProductAnalyticsTrialFromReader(dataReader);
                    itemList.Add(record);
                }
            }

            return new HotTrialSearchResult { Items = itemList, TotalCount = Convert.ToInt32(command.Parameters["@totalCount"].Value) };
        }

        /// <summary>
        /// Builds the same temp-table batch as the hot-trial report except for #ActiveTenantIds,
        /// which here starts from #TenantDetails. Everything after that table, including the count,
        /// the page query and the drops, matches PrepareHotTrialCommand.
        /// </summary>
        static void PrepareTrialsNeedingAttentionCommand(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition, out Database db, out DbCommand command)
        {
            StringBuilder query = new StringBuilder(" CREATE TABLE #TenantDetails(TenantId uniqueIdentifier, TrialStart DateTime, TrialEnd DateTime) ");

            foreach (var item in TenantTrialList)
            {
                query.Append(String.Format(" INSERT INTO #TenantDetails VALUES ('{0}','{1}', '{2}') ", item.TenantId == null ? null : item.TenantId.Replace("'", "''"), item.TrialFromDate, item.TrialToDate));
            }

            // #TenantDetails is inner-joined to ProductAnalytics and grouped by tenant. The result
            // holds each listed tenant with at least one analytics row, with its latest TimeStamp
            // as LastActivity.
            query.Append(" CREATE TABLE #ActiveTenantIds(TenantId uniqueIdentifier, LastActivity DATETIME) INSERT INTO #ActiveTenantIds" +
                " SELECT TIds.TenantId ,MAX(ProductAnalytics_TimeStamp) FROM #TenantDetails TIds " +
                "JOIN ProductAnalytics PA  ON TIds.TenantId = PA.ProductAnalytics_TenantId " + 
          " LEFT JOIN (" +
                " SELECT ProductAnalytics_TenantId FROM ProductAnalytics PA " +
                " JOIN #TenantDetails TIds ON TIds.TenantId = PA.ProductAnalytics_TenantId " + 
                ((searchCondition.SinceLastActivity != 0) ? string.Format(" WHERE ProductAnalytics_CreatedOn >= " +
                        " DATEADD(d, -{0}, @CurDate) ", searchCondition.SinceLastActivity) : "") +
          "  GROUP BY ProductAnalytics_TenantId " +
                " ) AT ON TIds.TenantId = AT.ProductAnalytics_TenantId " +
                " GROUP BY TIds.TenantId  ");

            query.Append(" CREATE TABLE #TenantAverageHits(TenantId uniqueIdentifier, TotalHit decimal(18,2)) INSERT INTO #TenantAverageHits " +
                " SELECT  "+
                "  PA.ProductAnalytics_TenantId, COUNT(PA.ProductAnalytics_TenantId) FROM ProductAnalytics PA " +
                " JOIN #ActiveTenantIds TIds ON TIds.TenantId = PA.ProductAnalytics_TenantId " +
                " GROUP BY ProductAnalytics_TenantId  ");

            query.Append(" CREATE TABLE #TenantUserCount(TenantId uniqueIdentifier, UserCount int) " +
                "  INSERT INTO #TenantUserCount SELECT pd.ProductAnalytics_TenantId, COUNT(DISTINCT(ProductAnalytics_UserId)) FROM ProductAnalytics pd " +
                " JOIN #ActiveTenantIds on #ActiveTenantIds.TenantId "+
                " = pd.ProductAnalytics_TenantId LEFT JOIN UserDetails ud "+
                " ON User_UserId = pd.ProductAnalytics_UserId" +
                " LEFT JOIN Membership m ON m.Membership_Id = ud.User_MembershipId"+
                " GROUP BY ProductAnalytics_TenantId ");

            query.Append(" CREATE TABLE #TenantUsage (TenantId uniqueIdentifier, UsedDays int) " +
            " INSERT INTO #TenantUsage SELECT A.ProductAnalytics_TenantId,COUNT(A.[DATE]) " + 
            " FROM ( SELECT ProductAnalytics_TenantId, CONVERT(VARCHAR(10), ProductAnalytics_CreatedOn, 101) AS [DATE] "+
            " FROM   ProductAnalytics "+
            " JOIN   #ActiveTenantIds ON ProductAnalytics.ProductAnalytics_TenantId = #ActiveTenantIds.TenantId"+
            @" GROUP BY ProductAnalytics_TenantId, CONVERT(VARCHAR(10), ProductAnalytics_CreatedOn, 101)
             ) A "+
            " GROUP BY A.ProductAnalytics_TenantId ");

            query.Append(" SELECT  @totalCount=count(*) FROM ( " +
            "SELECT ROW_NUMBER() OVER(ORDER BY tab.Tenant_Name ASC)" +
            " AS rowNo,tab.* FROM " +
            " (SELECT " +
            "TD.TenantId, " +
            "ted.Tenant_Name, " +
            "TD.TrialStart, " +
            "TD.TrialEnd," +
            "TAH.TotalHit," +
            "(TAH.TotalHit/ TU.UsedDays) AvgHits," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE DATEDIFF(DAY, TD.TrialStart, @CurDate) END " +
            "TrialDays," +
            "TU.UsedDays," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE ((TU.UsedDays/cast((DATEDIFF(DAY, TD.TrialStart, @CurDate)) as decimal(18,2))) * 100) END " +
            "Frequency," +
            "TUC.UserCount " +
            "FROM #TenantDetails " +
            " TD " +
            "JOIN #ActiveTenantIds AT  " +
            "ON AT.TenantId = TD.TenantId " +
            "JOIN " +
            "TenantDetails TED  " +
            "ON ted.Tenant_Code =  TD.TenantId " +
            "LEFT JOIN #TenantAverageHits TAH" +
            "  ON TAH.TenantId = TD.TenantId " +
            "LEFT JOIN #TenantUsage TU   " +
            "ON TU.TenantId = TD.TenantId" +
            " LEFT JOIN #TenantUserCount TUC " +
            "ON  TUC.TenantId  = AT.TenantId " +
            " )tab " +
    GetConditionQuery(searchCondition) + " " +
    ") RESULT ");

            query.Append(" SELECT * FROM ( " +
            "SELECT ROW_NUMBER() OVER(ORDER BY tab.Tenant_Name ASC)" +
            " AS rowNo,tab.* FROM " +
            " (SELECT " +
            "TD.TenantId, " +   
            "ted.Tenant_Name, " +
            "TD.TrialStart, " +
            "TD.TrialEnd," +
            "TAH.TotalHit," +
            "(TAH.TotalHit/ TU.UsedDays) AvgHits," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE DATEDIFF(DAY, TD.TrialStart, @CurDate) END " +
            "TrialDays," +
            "TU.UsedDays," +
            "CASE WHEN (DATEDIFF(DAY, TD.TrialStart, @CurDate)<=0) THEN 0 ELSE ((TU.UsedDays/cast((DATEDIFF(DAY, TD.TrialStart, @CurDate)) as decimal(18,2))) * 100) END " +
            "Frequency," +
            "TUC.UserCount," +
            "AT.LastActivity " +
            "FROM #TenantDetails " +
            " TD " +
            "JOIN #ActiveTenantIds AT  " +
            "ON AT.TenantId = TD.TenantId " +
            "JOIN " +
            "TenantDetails TED  " +
            "ON ted.Tenant_Code =  TD.TenantId " +
            "LEFT JOIN #TenantAverageHits TAH" +
            "  ON TAH.TenantId = TD.TenantId " +
            "LEFT JOIN #TenantUsage TU   " +
            "ON TU.TenantId = TD.TenantId" +
            " LEFT JOIN #TenantUserCount TUC " +
            "ON  TUC.TenantId  = AT.TenantId " +
            " )tab " +
    GetConditionQuery(searchCondition) + " " +
    ") RESULT WHERE RESULT.rowNo BETWEEN @recordStart AND @recordEnd  ");

            query.Append(" DROP TABLE #TenantAverageHits " +
            "DROP TABLE #ActiveTenantIds DROP TABLE #TenantDetails " +
              " DROP TABLE #TenantUsage  DROP TABLE #TenantUserCount ");

            db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            command = db.DbProviderFactory.CreateCommand();
            var recordStart = searchCondition.PageNo * searchCondition.PageSize - (searchCondition.PageSize - 1);
            var recordEnd = searchCondition.PageNo * searchCondition.PageSize;
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@recordStart", recordStart, db, command);
            AddParameter("@recordEnd", recordEnd, db, command);
            // @CurDate is again now plus one day. It feeds TrialDays and Frequency in both the
            // count and page queries.
            AddParameter("@CurDate", DateTime.Now.AddDays(1), db, command);
            AddParameter("@totalCount", 0, db, command, ParameterDirection.InputOutput);

        }


        #endregion

        #region Internals

        /// <summary>
        /// Every Database in this class is created under this single connection-string name.
        /// </summary>
        static string GetConnectionStringName()
        {
            return @"ProductAnalyticsConnectionString";
        }

        /// <summary>
        /// Adds a new database parameter to the specified database command
        /// </summary>
        /// <param name="paramName">Param Name</param>
        /// <param name="paramValue">Param Value</param>
        /// <param name="command">Reference to database command</param>
        /// <param name="db">Reference to database instance</param>
        static void AddParameter(string paramName, object paramValue, Database db, DbCommand command, ParameterDirection direction = ParameterDirection.Input)
        {
            // The parameter comes from the same provider factory as the command it is added to.
            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = paramName;

            param.Direction = direction;

            // ADO.NET treats a parameter whose Value is null as having no value, so null is
            // replaced by DBNull.Value to send SQL NULL. For example, an absent SessionId is
            // inserted as NULL.
            if (paramValue == null)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = paramValue;
            }

            command.Parameters.Add(param);
        }

        /// <summary>
        /// Getd the search query for specified condition
        /// </summary>
        /// <param name="condition">Search Condition</param>
        /// <param name="db">Database instance</param>
        /// <param name="command">Database command instance</param>
        /// <returns>Search query string</returns>
        static StringBuilder GetSearchQuery(Database db, DbCommand command, ProductAnalyticsSearchCondition condition)
        {
            StringBuilder query = new StringBuilder();

            // An empty TenantId or the text "-1" adds no tenant filter, so the search spans all
            // tenants.
            if (!string.IsNullOrEmpty(condition.TenantId) && condition.TenantId != "-1")
            {
                query.Append(" AND ProductAnalytics_TenantId = @tenantId");
                AddParameter("@tenantId", condition.TenantId, db, command);
            }


            // Dates are widened to whole days and written back onto the condition: FromDate moves
            // to midnight and ToDate to 23:59:59 of its day. A ToDate at 08:15 therefore includes
            // rows up to 23:59:59 that day. Repeated calls give the same bounds, because the date
            // part of 23:59:59 is still the same day.
            if (condition.FromDate != null && condition.ToDate == null)
            {
                condition.FromDate = condition.FromDate.Value.Date.AddHours(0).AddMinutes(0).AddSeconds(0);

                query.Append(" AND ProductAnalytics_TimeStamp >= @fromDate ");
                AddParameter("@fromDate", condition.FromDate.Value, db, command);
            }
            else if (condition.FromDate == null && condition.ToDate != null)
            {
                condition.ToDate = condition.ToDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

                query.Append(" AND ProductAnalytics_TimeStamp <= @toDate ");
                AddParameter("@toDate", condition.ToDate.Value, db, command);
            }
            else if (condition.FromDate != null && condition.ToDate != null)
            {
                condition.FromDate = condition.FromDate.Value.Date.AddHours(0).AddMinutes(0).AddSeconds(0);
                condition.ToDate = condition.ToDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                    
                query.Append(" AND ProductAnalytics_TimeStamp >= @fromDate AND ProductAnalytics_TimeStamp <= @toDate ");
                AddParameter("@fromDate", condition.FromDate.Value, db, command);
                AddParameter("@toDate", condition.ToDate.Value, db, command);
            }

            // ResponseLength is compared after integer division by 1024, so a filter of 2 matches
            // stored lengths of 2048 and above. A value of 0 or less adds no filter.
            if(condition.ResponseLength > 0)
            {
                query.Append(" AND (productAnalytics_ResponseLength/1024) >= @ResponseLength");
                AddParameter("@ResponseLength", condition.ResponseLength, db, command);
            }

            // This filter compares whole seconds between TimeStamp and CreatedOn, while the
            // ResponseTime column selected by the row search is in milliseconds.
            if (condition.ResponseTime > 0)
            {
                query.Append(" AND DATEDIFF(SECOND, productAnalytics_timestamp, productAnalytics_createdon) >= @ResponseTime");
                AddParameter("@ResponseTime", condition.ResponseTime, db, command);
            }

            // HasError selects rows that have exception text or a 404 or 500 response code, and
            // adds no parameter.
            if (condition.HasError)
            {
                query.Append(" AND (ProductAnalytics_Exception IS NOT NULL OR ProductAnalytics_ResponseCode = 404 OR ProductAnalytics_ResponseCode = 500)");
            }
            return query;
        }

        /// <summary>
        /// Gets the product analytics from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        static ProductAnalytics GetProductAnalyticsFromReader(IDataReader dataReader)
        {
            // Columns read through ToString turn SQL NULL into an empty string, because
            // DBNull.ToString returns empty. ResponseDescription and SessionId go through
            // ToNullableString instead. Typed columns go through DbHelper readers.
            ProductAnalytics productAnalytics = new ProductAnalytics();
            {
                productAnalytics.ActionName = dataReader["ProductAnalytics_Action"].ToString();
                productAnalytics.ControllerName = dataReader["ProductAnalytics_Controller"].ToString();
                productAnalytics.BrowserDetails = dataReader["ProductAnalytics_BrowserData"].ToString();
                productAnalytics.RequestMode = dataReader["ProductAnalytics_RequestMode"].ToString();
                productAnalytics.CreatedBy = dataReader["ProductAnalytics_CreatedBy"].ToString();
                productAnalytics.CreatedOn = DbHelper.ToDateTime(dataReader, "ProductAnalytics_CreatedOn");
                productAnalytics.CurrentUrl = dataReader["ProductAnalytics_Url"].ToString();
                productAnalytics.ExceptionDetails = dataReader["ProductAnalytics_Exception"].ToString();
                productAnalytics.RequestMethod = dataReader["ProductAnalytics_RequestMethod"].ToString();
                productAnalytics.Id = dataReader["ProductAnalytics_Id"].ToString();
                productAnalytics.MachineName = dataReader["ProductAnalytics_MachineName"].ToString();
                productAnalytics.ResponseLength = DbHelper.ToLong(dataReader, "ProductAnalytics_ResponseLength");
                productAnalytics.ResponseStatusCode = DbHelper.ToInt(dataReader, "ProductAnalytics_ResponseCode");
                productAnalytics.ResponseDescription = DbHelper.ToNullableString(dataReader, "ProductAnalytics_ResponseDescription");
                productAnalytics.Status = DbHelper.ToBool(dataReader, "ProductAnalytics_Status");
                productAnalytics.TenantId = dataReader["ProductAnalytics_TenantId"].ToString();
                productAnalytics.TimeStamp = DbHelper.ToDateTime(dataReader, "ProductAnalytics_TimeStamp");
                productAnalytics.UserId = dataReader["ProductAnalytics_UserId"].ToString();
                productAnalytics.IPAddress = dataReader["ProductAnalytics_UserIP"].ToString();
                productAnalytics.SessionId = DbHelper.ToNullableString(dataReader, "ProductAnalytics_SessionID");
            };

            return productAnalytics;
        }

        /// <summary>
        /// Turns VisitFrequently, a "lower,upper" pair, into a WHERE clause on the derived
        /// Frequency percentage. Both parts must parse as invariant-culture decimals, or no filter
        /// is added. The raw text parts, not the parsed numbers, go into the SQL. For example,
        /// "0,20" gives Frequency &gt;= 0 AND &lt;= 20, "20,40" gives &gt; 20 AND &lt;= 40, and
        /// "80,100" gives &gt; 80 with no upper bound. A null VisitFrequently makes Split throw
        /// NullReferenceException.
        /// </summary>
        static string GetConditionQuery(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            var conditions = string.Empty;

            string[] s = searchCondition.VisitFrequently.Split(',');

            decimal lower, upper;
            if (s.Length >= 2
                && decimal.TryParse(s[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out lower)
                && decimal.TryParse(s[1], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out upper))
            {
                // Only an upper part that is exactly "100" after trimming drops the upper bound,
                // so a tenant with Frequency above 100 still falls in that band.
                if (s[1].Trim() == "100")
                {
                    return string.Format(" WHERE TAB.Frequency >{0} ", s[0]);
                }
                // A lower part of "0" turns > into >=, so tenants with Frequency 0 fall in the
                // lowest band; the {0} slot only ever holds that = sign or nothing.
                return string.Format(" WHERE TAB.Frequency >{0} {1} AND TAB.Frequency <={2} ", (s[0].Trim() == "0") ? "=" : "", s[0], s[1]);
            }

            return conditions;
        }

        /// <summary>
        /// Gets the product analytics from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        static ProductAnalyticsTrial GetProductAnalyticsTrialFromReader(IDataReader dataReader)
        {
            // Maps one row of the page query by column alias, including LastActivity, which only
            // the page query selects. AverageHits and UsedPercentage are parsed from their text
            // with decimal.Parse under the current culture.
            ProductAnalyticsTrial productAnalytics = new ProductAnalyticsTrial
            {
                TenantId = dataReader["TenantId"].ToString(),
                Name = dataReader["Tenant_Name"].ToString(),
                TotalHits = DbHelper.ToInt(dataReader, "TotalHit"),
                AverageHits = decimal.Parse(dataReader["AvgHits"].ToString()),
                UserCounts = DbHelper.ToInt(dataReader, "UserCount"),
                UsedDays = DbHelper.ToInt(dataReader, "UsedDays"),
                TrialDays = DbHelper.ToInt(dataReader, "TrialDays"),
                UsedPercentage = decimal.Parse(dataReader["Frequency"].ToString()),
                TrialFromDate = DbHelper.ToNullableDateTime(dataReader, "TrialStart"),
                TrialToDate = DbHelper.ToNullableDateTime(dataReader, "TrialEnd"),
                LastActivity = DbHelper.ToNullableDateTime(dataReader, "LastActivity")
            };
            return productAnalytics;
        }


        #endregion

        #region --- Product Usage Reports ---

        /// <summary>
        /// Monthly hit counts per user id, within an optional tenant and an optional TimeStamp
        /// range.
        /// </summary>
        public Dictionary<string, Dictionary<DateTime, int>> GetUserUsageStatistics(string tenantId, DateTime? from, DateTime? to)
        {
            return GetUsageStats(tenantId, from, to, "ProductAnalytics_UserId");
        }

        /// <summary>
        /// Monthly hit counts per controller, within an optional tenant and an optional TimeStamp
        /// range.
        /// </summary>
        public Dictionary<string, Dictionary<DateTime, int>> GetControllerUsageStatistics(string tenantId, DateTime? from, DateTime? to)
        {
            return GetUsageStats(tenantId, from, to, "ProductAnalytics_Controller");
        }

        /// <summary>
        /// Passes a null tenant, so no tenant filter applies and results are keyed by tenant id.
        /// </summary>
        public Dictionary<string, Dictionary<DateTime, int>> GetTenantUsageStatistics(DateTime? from, DateTime? to)
        {
            return GetUsageStats(null, from, to, "ProductAnalytics_TenantId");
        }

        /// <summary>
        /// Groups rows by the given column and by the year and month of TimeStamp. It returns a map
        /// from column value to first day of month to hit count. column is placed into the SQL text
        /// directly, and since this method is private it only ever receives the three fixed names
        /// passed by the wrappers above.
        /// </summary>
        static Dictionary<string, Dictionary<DateTime, int>> GetUsageStats(string tenantId, DateTime? from, DateTime? to, string column)
        {
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = db.DbProviderFactory.CreateCommand();
            StringBuilder query = new StringBuilder();
            query.AppendFormat("SELECT {0}, DATEPART(YEAR,ProductAnalytics_TimeStamp), DATEPART(MONTH,ProductAnalytics_TimeStamp), COUNT(ProductAnalytics_Id) AS Hits FROM ProductAnalytics", column);
            // WHERE 1=1 lets each optional filter below start with AND, whichever filters apply.
            query.Append(" WHERE 1=1");

            if (!string.IsNullOrEmpty(tenantId))
            {
                query.Append(" AND ProductAnalytics_TenantId = @tenantId");
                DbHelper.AddParameter("@tenantId", tenantId, db, command);
            }

            if (from.HasValue)
            {
                query.Append(" AND ProductAnalytics_TimeStamp >= @fromDate");
                DbHelper.AddParameter("@fromDate", from.Value, db, command);
            }

            if (to.HasValue)
            {
                query.Append(" AND ProductAnalytics_TimeStamp <= @toDate");
                DbHelper.AddParameter("@toDate", to.Value, db, command);
            }

            query.AppendFormat(" GROUP BY {0}, DATEPART(YEAR,ProductAnalytics_TimeStamp), DATEPART(MONTH,ProductAnalytics_TimeStamp)", column);
            query.Append(" ORDER BY Hits DESC");

            // CommandType is left unset, so the command keeps DbCommand's default of Text.
            command.CommandText = query.ToString();
            var usage = new Dictionary<string, Dictionary<DateTime, int>>();
            using (IDataReader dataReader = db.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // Columns are read by position: the grouping column as text, then year, month
                    // and Hits through GetInt32.
                    string user = dataReader[0].ToString();
                    int year = dataReader.GetInt32(1);
                    int month = dataReader.GetInt32(2);
                    int hits = dataReader.GetInt32(3);
                    // Year and month become the first day of that month. Month 3 gives the text
                    // "3/1/" followed by the year, parsed with the M/d/yyyy pattern.
                    DateTime date = DateTime.ParseExact(month + "/1/" + year, "M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    if (!usage.ContainsKey(user))
                        usage.Add(user, new Dictionary<DateTime, int>());

                    // Grouping already makes each value, year and month unique. The += branch only
                    // runs when two grouped values produce the same text, such as a NULL and an
                    // empty string both rendering as empty.
                    if (!usage[user].ContainsKey(date))
                        usage[user].Add(date, hits);
                    else
                        usage[user][date] += hits;
                }
            }

            return usage;
        }

        /// <summary>
        /// Returns hit counts keyed by period start, with the granularity chosen from the range.
        /// With no dates it returns one total. With equal from and to it returns fixed-minute
        /// buckets starting at that instant. Any other range gives daily counts for spans under 30
        /// days and monthly counts otherwise. If exactly one of from and to is null, the equality
        /// test reads Value of the null one and throws InvalidOperationException.
        /// </summary>
        public Dictionary<DateTime, int> GetProductUsageStats(string tenantId, DateTime? from, DateTime? to,int interval)
        {
            Dictionary<DateTime, int> usage = new Dictionary<DateTime, int>();

            StringBuilder query = new StringBuilder();
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = db.DbProviderFactory.CreateCommand();

            if (from == null && to == null)
            {
                query.Append("SELECT COUNT(ProductAnalytics_Id) FROM ProductAnalytics WHERE 1=1");

                if (!string.IsNullOrEmpty(tenantId))
                {
                    query.Append(" AND ProductAnalytics_TenantId = @tenantId");
                    DbHelper.AddParameter("@tenantId", tenantId, db, command);
                }

                command.CommandText = query.ToString();

                // Convert.ToInt32 turns the COUNT scalar into the single total, covering every row
                // or every row of the tenant.
                var hits = Convert.ToInt32(db.ExecuteScalar(command));

                // DateTime.MinValue is the only key when no range is given.
                usage.Add(DateTime.MinValue, hits);

                return usage;
            }
            else if (from.Value == to.Value)
            {
                // Get the product usage hit for all minutes from the specified date
                if (interval <= 0 || interval > 1440)
                {
                    // An interval outside 1 to 1440 falls back to 30, which gives 48 buckets. 1440
                    // / interval is integer division, so interval 7 yields 205 buckets of 7
                    // minutes covering 1435 minutes.
                    interval = 30;
                }

                // The CTE builds @IntervalCount consecutive [s, e) windows starting at @StartDate,
                // taking its row numbers from sys.all_columns with TOP. The LEFT OUTER JOIN counts
                // ProductAnalytics rows in each window, so windows with no hits still appear with
                // a count of 0.
                query.Append(
                    @"
    DECLARE @IntervalCount INT;
    SELECT @IntervalCount = 1440 / @MinuteInterval;

    ;WITH dates(s,e) AS
    (
        SELECT 
            DATEADD(MINUTE, @MinuteInterval*(n.n-1), @StartDate),
            DATEADD(MINUTE, @MinuteInterval*(n.n),   @StartDate)
        FROM
        (
          SELECT 
            TOP (@IntervalCount) ROW_NUMBER() OVER (ORDER BY o.[object_id])
            FROM sys.all_columns AS o
            ORDER BY o.[object_id]
        ) AS n(n)
    )
    SELECT sdate = d.s, cnt = COUNT(s.ProductAnalytics_TimeStamp) 
    FROM dates AS d
    LEFT OUTER JOIN ProductAnalytics AS s
        ON s.ProductAnalytics_TimeStamp >= d.s AND s.ProductAnalytics_TimeStamp < d.e");


                if (!string.IsNullOrEmpty(tenantId))
                {
                    // The tenant test is appended to the join's ON clause rather than to a WHERE.
                    // It limits which rows are counted without removing empty windows.
                    query.Append(" AND s.ProductAnalytics_TenantId = @tenantId");
                    DbHelper.AddParameter("@tenantId", tenantId, db, command);
                }

                query.Append(" GROUP BY d.s ORDER BY d.s;");


                DbHelper.AddParameter("@MinuteInterval", interval, db, command);
                // @StartDate is from exactly as given, so windows align to its time of day. A from
                // at midnight yields windows covering that calendar day.
                DbHelper.AddParameter("@StartDate", from.Value, db, command);
                command.CommandText = query.ToString();

                using (IDataReader dataReader = db.ExecuteReader(command))
                {
                    while (dataReader.Read())
                    {
                        // The window start and its count are read by position, and each window
                        // start is unique, so Add sees no duplicate key.
                        var sDate = dataReader.GetDateTime(0);
                        int hits = dataReader.GetInt32(1);
                        usage.Add(sDate, hits);
                    }
                }
                return usage;
            }
            else
            {
                // The span is rounded up to whole days: 10.5 days becomes 11 and gives daily rows,
                // while 30 days or more gives monthly rows. A to earlier than from gives a
                // negative span and daily grouping.
                double totalDays = Math.Ceiling((to.Value - from.Value).TotalDays);
                query.Append("SELECT DATEPART(YEAR,ProductAnalytics_TimeStamp) AS YR, DATEPART(MONTH,ProductAnalytics_TimeStamp) AS MN, ");

                // For less than 30 days, fetch results for each day.
                if (totalDays < 30)
                {
                    // The DY column exists only in daily mode. The GROUP BY, the ORDER BY and the
                    // reader's DY read below all depend on the same totalDays < 30 test.
                    query.Append(" DATEPART(DAY,ProductAnalytics_TimeStamp) AS DY, ");
                }

                query.Append(" COUNT(ProductAnalytics_Id) AS Hits FROM ProductAnalytics");
                query.Append(" WHERE 1=1");

                if (!string.IsNullOrEmpty(tenantId))
                {
                    query.Append(" AND ProductAnalytics_TenantId = @tenantId");
                    DbHelper.AddParameter("@tenantId", tenantId, db, command);
                }

                if (from.HasValue)
                {
                    query.Append(" AND ProductAnalytics_TimeStamp >= @fromDate");
                    DbHelper.AddParameter("@fromDate", from.Value, db, command);
                }

                if (to.HasValue)
                {
                    query.Append(" AND ProductAnalytics_TimeStamp <= @toDate");
                    DbHelper.AddParameter("@toDate", to.Value, db, command);
                }

                // Year and month are always grouped, and day is added only in daily mode, matching
                // the optional DY column in the select list.
                query.Append(" GROUP BY DATEPART(YEAR,ProductAnalytics_TimeStamp), DATEPART(MONTH,ProductAnalytics_TimeStamp)");

                if(totalDays < 30)
                {
                    query.Append(", DATEPART(DAY,ProductAnalytics_TimeStamp) ");
                    query.Append(" ORDER BY DATEPART(MONTH,ProductAnalytics_TimeStamp), DATEPART(DAY,ProductAnalytics_TimeStamp)");
                }
                else
                {
                    query.Append(" ORDER BY DATEPART(MONTH,ProductAnalytics_TimeStamp)");
                }

                command.CommandText = query.ToString();
                using (IDataReader dataReader = db.ExecuteReader(command))
                {
                    while (dataReader.Read())
                    {
                        // In monthly mode each row is keyed by the first day of its month; in
                        // daily mode it is keyed by the day itself, built from DY, MN and YR.
                        int day = (totalDays < 30) ? DbHelper.ToInt(dataReader, "DY") : 1;
                        int yr = DbHelper.ToInt(dataReader, "YR");
                        int month = DbHelper.ToInt(dataReader, "MN");
                        int hits = DbHelper.ToInt(dataReader, "Hits");
                        DateTime date = DateTime.ParseExact(month + "/" + day + "/" + yr, "M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        
                        // Grouping by year, month and, in daily mode, day makes each date unique,
                        // so Add does not meet a duplicate key.
                        usage.Add(date, hits);
                    }
                }
                return usage;
            }
        }

        #endregion
    }
}
