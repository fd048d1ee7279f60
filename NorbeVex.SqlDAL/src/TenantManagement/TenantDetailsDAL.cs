/*
 * Reads and writes tenant rows in the TenantDetails table, and the link tables that tie roles and
 * user roles to tenants, using SQL text assembled in code with named parameters. The overridden
 * Do* methods serve the EntityDAL base. Create, fetch, update, delete and soft delete each wrap
 * their DBAccess call between Context.ElevatePrivilege and Context.ClearPrivilegeElevation. Search
 * runs a count query and then a paged query, both built by FormTenantSearchQuery with
 * ApplySearchCondition. The public helpers check for duplicates, look tenants up by URL, code
 * string, role or user role, and add or remove RoleTenant and UserRoleTenant rows. Rows are mapped
 * by GetTenantDetailsFromReader, and list parameters go through GetInParameterNames and
 * AddInParameters, which must be given the same prefix so the generated names match.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Linq;
using System.Text;
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.DAL.TenantManagement;
using System.Globalization;

#endregion Using Directives

namespace NorbeVex.SqlDAL.TenantManagement
{
    /// <summary>
    /// Implements ITenantDetailsDAL on top of EntityDAL&lt;TenantDetails&gt;. The class declares no
    /// fields, so every method builds its own database object from the connection string name and
    /// keeps no instance state between calls.
    /// </summary>
    public class TenantDetailsDAL : EntityDAL<TenantDetails>, ITenantDetailsDAL
    {
        /// <summary>
        /// Inserts one tenant and returns its new Tenant_Code, which the OUTPUT clause sends back
        /// and which is also written to the entity's Identifier. The column list and the values
        /// list are matched by position, so a column added to one string needs its placeholder at
        /// the same place in the other. Both lists hold 22 entries.
        /// </summary>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            TenantDetails cde = (TenantDetails)dataCreateRequest.Entity;
            StringBuilder column = new StringBuilder();
            // The text opens with the ROWLOCK table hint, so it has to follow the table name in
            // the final statement. The OUTPUT clause has to stay between the column list and the
            // values for T-SQL to accept it.
            column.Append("  WITH (ROWLOCK) (Tenant_CodeString, Tenant_Name, Tenant_Description, Tenant_URL, Tenant_AddressID,  Tenant_Website,  Tenant_ContactID,  Tenant_BillingType,  Tenant_PaymentTypeCode,  Tenant_BillOther,  Tenant_BillingContactID,  Tenant_BillingAddressID, Tenant_ApprovalStatus, Tenant_CreatedBy,  Tenant_CreatedOn,  Tenant_Status,Tenant_IsProductAdmin,Tenant_ParentTenantId, Tenant_Size,Tenant_EnableAutoDebit,Tenant_IsSelfRegistered,Tenant_DataPartitionId) OUTPUT Inserted.Tenant_Code ");

            //Values
            StringBuilder value = new StringBuilder();
            value.Append(" (@tenantCodeString,@tenantname,@description,@tenantURL, @AddrId,@website,@contactId,@billingType,@paymentType,@billOther,@billingContactId,@billingAddrId,@approvalStatus,@createdBy,@createdOn,@status,@isProductAdmin,@parentTenantId,@tenantSize,@enableAutoDebit,@isSelfRegistered,@dataPartitionId) ");


            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());

            insertQuery.Columns = column;
            insertQuery.Values = value;
            insertQuery.PrimaryTableName = "TenantDetails";
            // Parameters bind by name, so the order of these calls does not need to follow the
            // column list. Only the names have to match the placeholders in the values text.
            insertQuery.AddParameter("@tenantCodeString", cde.TenantCodeString);
            insertQuery.AddParameter("@tenantname", cde.TenantName);
            insertQuery.AddNullableParameter("@description", cde.Description);
            insertQuery.AddNullableParameter("@tenantURL", cde.URL);
            insertQuery.AddNullableParameter("@AddrId", cde.AddressID);
            insertQuery.AddNullableParameter("@website", cde.Website);
            insertQuery.AddNullableParameter("@contactId", cde.ContactId);
            insertQuery.AddNullableParameter("@billingType", cde.BillingType);
            insertQuery.AddNullableParameter("@paymentType", cde.PaymentType);
            insertQuery.AddParameter("@billOther", cde.BillOther);
            insertQuery.AddNullableParameter("@billingContactId", cde.BillingContactId);
            insertQuery.AddNullableParameter("@billingAddrId", cde.BillingAddressId);
            insertQuery.AddParameter("@isProductAdmin", cde.IsProductAdmin);
            // CreatedBy comes from the current UserIdentity, and CreatedOn comes from the local
            // clock of this process rather than from the database server.
            insertQuery.AddParameter("@createdBy", UserIdentity.UserId);
            insertQuery.AddParameter("@createdOn", DateTime.Now);
            // A null Status is stored as true, so a tenant created without an explicit status
            // starts with status 1, the value that the role and tenant lookups in this class
            // require.
            insertQuery.AddParameter("@status", cde.Status ?? true);
            insertQuery.AddParameter("@approvalStatus", cde.ApprovalStatus);
            insertQuery.AddParameter("@parentTenantId", cde.ParentTenantId);
            insertQuery.AddNullableParameter("@tenantSize", cde.CompanySize);
            insertQuery.AddParameter("@enableAutoDebit", cde.EnableAutoDebit);
            insertQuery.AddParameter("@isSelfRegistered", cde.IsSelfRegistered);
            // An empty DataPartitionId is turned into null before it reaches AddNullableParameter,
            // so an empty string and a missing value are stored the same way.
            insertQuery.AddNullableParameter("@dataPartitionId", string.IsNullOrEmpty(cde.DataPartitionId) ? null : cde.DataPartitionId);

            DBAccess ef = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to insert Tenant detail
            Context.ElevatePrivilege();
            // The returned key is stored on the entity before it is returned, so the caller's
            // object carries its database identifier after the insert.
            cde.Identifier = ef.InsertAndReturnGUIDWithOutTenantContext(insertQuery, "Tenant_Code");
            Context.ClearPrivilegeElevation();
            return cde.Identifier;
        }

        /// <summary>
        /// Loads one tenant by matching Tenant_Code against the request Identifier, and returns
        /// null when no row matches. Only the first row is mapped, because Tenant_Code is the key
        /// used for tenants throughout this class.
        /// </summary>
        protected override TenantDetails DoFetch(DataFetchRequest dataFetchRequest)
        {
            FetchQuery query = new FetchQuery("Tenant", FetchType.Static, GetConnectionStringName(), dataFetchRequest.OperationalTenantId);
            // SelectCondition holds the statement up to the table, and FilterCondition holds only
            // the predicate without the WHERE keyword. Every FetchQuery in this class uses the
            // same split.
            query.SelectCondition = new StringBuilder("SELECT * FROM TenantDetails WITH (NOLOCK)");
            query.FilterCondition = new StringBuilder(" Tenant_Code = @tenantCode ");
            query.AddParameter("@tenantCode", dataFetchRequest.Identifier);

            DBAccess dbaccess = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to read tenant data
            Context.ElevatePrivilege();
            using (IDataReader dr = dbaccess.ExecuteReaderWithoutTenantContext(query))
            {
                // The elevation is cleared as soon as the reader is open, before any row is read,
                // so the mapping below runs without it.
                Context.ClearPrivilegeElevation();
                TenantDetails tnt = null;
                if (dr.Read())
                {
                    tnt = GetTenantDetailsFromReader(dr);
                }
                return tnt;
            }
        }

        /// <summary>
        /// Runs the search twice against the same condition object: first a COUNT over the filtered
        /// set, stored in TotalCount, then the page of rows. FormTenantSearchQuery may correct
        /// PageNo and PageSize on that shared object during the first pass, so the second pass sees
        /// the corrected values. The count pass must therefore come first for paging to apply when
        /// the caller sent a negative page number or a page size of zero or less.
        /// </summary>
        protected override Dictionary<string, TenantDetails> DoSearch(DataSearchRequest dataSearchRequest)
        {
            // The request must carry a TenantDetailsSearchCondition. With any other type the as
            // cast gives null, and building the query fails at its first member access.
            TenantDetailsSearchCondition tenantdetailsearchCondition = dataSearchRequest.SearchCondition as TenantDetailsSearchCondition;
            // Search goes through Database and DbCommand directly, with no privilege calls, unlike
            // DoFetch.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            string query = FormTenantSearchQuery(dataSearchRequest, tenantdetailsearchCondition, db, dbCommand, true);
            dbCommand.CommandText = query;
            // TotalCount holds every row that passes the filters, not only the rows of the
            // requested page.
            dataSearchRequest.TotalCount = Convert.ToInt32(db.ExecuteScalar(dbCommand));
            // A fresh command is needed because FormTenantSearchQuery adds its parameters to the
            // command it is given. Building the second query into the first command would add
            // every parameter name a second time.
            dbCommand = db.DbProviderFactory.CreateCommand();
            query = FormTenantSearchQuery(dataSearchRequest, tenantdetailsearchCondition, db, dbCommand, false);
            dbCommand.CommandText = query;
            using (IDataReader reader = db.ExecuteReader(dbCommand))
            {
                Dictionary<string, TenantDetails> tenants = new Dictionary<string, TenantDetails>();
                TenantDetails tenantDetails = null;
                while (reader.Read())
                {
                    tenantDetails = GetTenantDetailsFromReader(reader);
                    // Dictionary.Add throws on a repeated key, so each Identifier must appear only
                    // once in the result. Unlike the lookup methods further down, this loop has no
                    // ContainsKey guard.
                    tenants.Add(tenantDetails.Identifier, tenantDetails);
                }
                return tenants;
            }
        }

        /// <summary>
        /// Builds one T-SQL statement in two parts. A CTE named Tenants numbers the matching rows
        /// with ROW_NUMBER, and an outer SELECT returns either the count or the rows after the page
        /// offset. Each parameter is added to cmd when its placeholder is written. PageNo and
        /// PageSize on the condition are normalised in place. When totalCountQuery is true, neither
        /// the TOP nor the row-number filter is written.
        /// </summary>
        private static string FormTenantSearchQuery(DataSearchRequest dataSearchRequest, TenantDetailsSearchCondition tenantdetailsearchCondition, Database db, DbCommand cmd, bool totalCountQuery)
        {
            // Default Sorting based on Newly Created Tenants
            var searchQuery = new StringBuilder();
            // TOP(@pageNo * @pageSize) limits the CTE to the rows up to the end of the requested
            // page. The decision uses PageNo and PageSize as they stand now, before the
            // normalisation below. Example: PageNo 3 and PageSize 10 give TOP(30), and the outer
            // filter then keeps rows 21 to 30.
            searchQuery.AppendFormat(CultureInfo.InvariantCulture, "WITH Tenants AS (SELECT {0} ROW_NUMBER()", (!totalCountQuery && tenantdetailsearchCondition.PageNo > 0 && tenantdetailsearchCondition.PageSize > 0 ? "TOP(@pageNo * @pageSize)" : string.Empty));
            // Only two sort columns and two directions can reach the SQL text. Any SortString
            // other than Tenant_Name sorts by Tenant_CreatedOn, and any direction other than ASC
            // sorts descending, so the default order is newest first.
            searchQuery.AppendFormat(CultureInfo.InvariantCulture, " OVER (ORDER BY {0} {1}) AS rowNum, td.* FROM TenantDetails AS td  WITH (NOLOCK)", tenantdetailsearchCondition.SortString == "Tenant_Name" ? "Tenant_Name" : "Tenant_CreatedOn", tenantdetailsearchCondition.SortDirection == "ASC" ? "ASC" : "DESC");

            // The type join narrows the results to tenants linked to the given tenant type.
            // Because it is an inner join, tenants with no such link are dropped.
            if (!string.IsNullOrEmpty(tenantdetailsearchCondition.TenantTypeId))
            {
                searchQuery.Append(" INNER JOIN TenantDetailsTenantType AS ttype ON ttype.TenantDetailsTenantType_Tenant_Code = td.Tenant_Code");
                searchQuery.Append(" AND ttype.TenantDetailsTenantType_TenantType_ID=@typeId ");
                
                DbHelper.AddParameter("@typeId", tenantdetailsearchCondition.TenantTypeId, db, cmd);
                
            }

            // The Contact join is added only when at least one contact field is set. Each set
            // field then adds its own condition to the join's ON clause, which for an inner join
            // filters the same way a WHERE clause would.
            if (!(string.IsNullOrEmpty(tenantdetailsearchCondition.ContactEmail) && string.IsNullOrEmpty(tenantdetailsearchCondition.ContactPhone) && string.IsNullOrEmpty(tenantdetailsearchCondition.ContactFirstName) && string.IsNullOrEmpty(tenantdetailsearchCondition.ContactLastName) && string.IsNullOrEmpty(tenantdetailsearchCondition.ContactFax)))
            {
                searchQuery.Append(" INNER JOIN Contact AS c ON c.Contact_ID = td.Tenant_ContactID");

                if (!string.IsNullOrEmpty(tenantdetailsearchCondition.ContactEmail))
                {
                    // Email is compared exactly. Phone, first name, last name and fax below are
                    // wrapped in % for a contains match, so a ContactPhone of 555 matches a stored
                    // 0155512.
                    searchQuery.Append(" AND c.Contact_Email=@email ");
                    
                    DbHelper.AddParameter("@email", tenantdetailsearchCondition.ContactEmail, db, cmd);
                }
                if (!string.IsNullOrEmpty(tenantdetailsearchCondition.ContactPhone))
                {
                    searchQuery.Append(" AND c.Contact_Phone LIKE @phone ");
                    
                    DbHelper.AddParameter("@phone", "%" + tenantdetailsearchCondition.ContactPhone + "%", db, cmd);
                }
                if (!string.IsNullOrEmpty(tenantdetailsearchCondition.ContactFirstName))
                {
                    searchQuery.Append(" AND c.Contact_FirstName LIKE @firstname ");
                    
                    DbHelper.AddParameter("@firstname", "%" + tenantdetailsearchCondition.ContactFirstName + "%", db, cmd);
                }
                if (!string.IsNullOrEmpty(tenantdetailsearchCondition.ContactLastName))
                {
                    searchQuery.Append(" AND c.Contact_LastName LIKE @lastname ");
                    
                    DbHelper.AddParameter("@lastname", "%" + tenantdetailsearchCondition.ContactLastName + "%", db, cmd);
                }
                if (!string.IsNullOrEmpty(tenantdetailsearchCondition.ContactFax))
                {
                    searchQuery.Append(" AND c.Contact_Fax LIKE @fax ");
                    
                    DbHelper.AddParameter("@fax", "%" + tenantdetailsearchCondition.ContactFax + "%", db, cmd);
                }
            }

            // Limits the results to direct children of the parent tenant and excludes the parent
            // row itself, even when its Tenant_ParentTenantId equals its own code. This WHERE must
            // be written before ApplySearchCondition runs, because every clause it appends begins
            // with AND.
            searchQuery.Append(" WHERE Tenant_Code != @parentTenantId AND Tenant_ParentTenantId = @parentTenantId");


            // A PageNo below zero becomes 1, and a PageSize of zero or less becomes 20. Example:
            // -2 and 0 become 1 and 20. A PageNo of 0 is left as it is, which turns off both the
            // TOP and the row-number filter, so every matching row is returned. These writes
            // change the caller's condition object.
            if (tenantdetailsearchCondition.PageNo < 0)
            {
                tenantdetailsearchCondition.PageNo = 1;
            }
            if (tenantdetailsearchCondition.PageSize <= 0)
            {
                tenantdetailsearchCondition.PageSize = 20;
            }
            // A Guid.Empty ParentTenantId falls back to the request's OperationalTenantId, so by
            // default the search lists the children of the tenant the request runs under.
            string tenantId = tenantdetailsearchCondition.ParentTenantId != Guid.Empty ? tenantdetailsearchCondition.ParentTenantId.ToString() : dataSearchRequest.OperationalTenantId;
            DbHelper.AddParameter("@parentTenantId", tenantId, db, cmd);
            // @pageNo and @pageSize are added in both passes, even when neither TOP nor the row
            // filter is written, so both commands carry the same parameter names.
            DbHelper.AddParameter("@pageNo", tenantdetailsearchCondition.PageNo, db, cmd);
            DbHelper.AddParameter("@pageSize", tenantdetailsearchCondition.PageSize, db, cmd);

            // ApplySearchCondition appends more AND clauses to the same WHERE inside the CTE. Its
            // filters therefore apply before the rows are numbered, and they count toward both the
            // total and the page.
            ApplySearchCondition(searchQuery, db, cmd, tenantdetailsearchCondition);
            // Closes the CTE and picks the outer projection: COUNT(Tenant_Code) for the count
            // pass, or the numbered rows for the data pass.
            searchQuery.AppendFormat(CultureInfo.InvariantCulture, ") SELECT {0} FROM Tenants WITH (nolock) ", totalCountQuery ? "COUNT(Tenant_Code)" : "*");

            // Skips the rows before the page; for example, PageNo 3 and PageSize 10 keep rowNum
            // above 20. In DoSearch the count pass has already normalised both values, so this
            // check and the TOP check decide the same way.
            if (!totalCountQuery && tenantdetailsearchCondition.PageNo > 0 && tenantdetailsearchCondition.PageSize > 0)
            {
                searchQuery.Append(" WHERE rowNum > ((@pageNo - 1) * @pageSize)");

            }

            return searchQuery.ToString();
        }

        /// <summary>
        /// Appends optional AND filters to the WHERE clause of the CTE and adds their parameters to
        /// cmd. Each filter is written only when its condition field is set, so an empty condition
        /// adds nothing. Some filters refer to the td alias, which FormTenantSearchQuery gives to
        /// TenantDetails.
        /// </summary>
        private static void ApplySearchCondition(StringBuilder query, Database db, DbCommand cmd, TenantDetailsSearchCondition tenantdetailsearchCondition)
        {
            if (tenantdetailsearchCondition.TenantIds != null && tenantdetailsearchCondition.TenantIds.Length > 0)
            {
                // The IN placeholders come from GetInParameterNames and the values from
                // AddInParameters, using the same prefix. @tenantIdItem0, @tenantIdItem1 and so on
                // therefore line up with the ids by index. The ids are converted to strings for
                // both calls.
                query.AppendFormat(CultureInfo.InvariantCulture, " AND Tenant_Code IN ({0})", GetInParameterNames("@tenantIdItem", tenantdetailsearchCondition.TenantIds.Select(id => id.ToString()).ToArray()));
                AddInParameters("@tenantIdItem", tenantdetailsearchCondition.TenantIds.Select(id => id.ToString()).ToArray(), db, cmd);
            }
            if (!string.IsNullOrEmpty(tenantdetailsearchCondition.Url))
            {
                query.Append(" AND Tenant_URL=@url ");
                
                DbHelper.AddParameter("@url", tenantdetailsearchCondition.Url, db, cmd);
            }
            if (!string.IsNullOrEmpty(tenantdetailsearchCondition.WebSite))
            {
                query.Append(" AND Tenant_WebSite=@WebSite ");
                
                DbHelper.AddParameter("@WebSite", tenantdetailsearchCondition.WebSite, db, cmd);
            }
            // When Status is set, this keeps active tenants plus inactive tenants whose approval
            // is anything other than Approved, so only tenants that were approved and later
            // deactivated are dropped. When Status is false, no status filter is applied.
            if (tenantdetailsearchCondition.Status)
            {
                
                query.Append(" AND (Tenant_Status = 1 or (Tenant_Status = 0 and Tenant_ApprovalStatus <> @approvalStatus)) ");
                // The literal Approved is bound as a parameter rather than written into the SQL
                // text.
                DbHelper.AddParameter("@approvalStatus", "Approved", db, cmd);
            }
            // ApprovalStatus is an array here, and each entry becomes one IN item; two entries
            // give @approvalStatusItem0 and @approvalStatusItem1.
            if (tenantdetailsearchCondition.ApprovalStatus != null && tenantdetailsearchCondition.ApprovalStatus.Length > 0)
            {
                query.AppendFormat(CultureInfo.InvariantCulture, " AND Tenant_ApprovalStatus IN ({0}) ", GetInParameterNames("@approvalStatusItem", tenantdetailsearchCondition.ApprovalStatus));
                AddInParameters("@approvalStatusItem", tenantdetailsearchCondition.ApprovalStatus, db, cmd);
            }
            if (!string.IsNullOrEmpty(tenantdetailsearchCondition.SearchValue))
            {
                // SearchValue is matched against the description only, as a contains match.
                query.Append(" AND Tenant_Description like @description ");
                
                DbHelper.AddParameter("@description", "%" + tenantdetailsearchCondition.SearchValue + "%", db, cmd);
            }
            if (!string.IsNullOrEmpty(tenantdetailsearchCondition.TenantName))
            {
                query.Append(" AND Tenant_Name like @tenantName");
                
                DbHelper.AddParameter("@tenantName", "%" + tenantdetailsearchCondition.TenantName + "%", db, cmd);
            }
            if (!string.IsNullOrEmpty(tenantdetailsearchCondition.TenantCodeString))
            {
                query.Append(" AND Tenant_CodeString = @tenantCodeString ");
                
                DbHelper.AddParameter("@tenantCodeString", tenantdetailsearchCondition.TenantCodeString, db, cmd);
            }
            // A Guid.Empty DataPartitionId means no partition filter.
            if (tenantdetailsearchCondition.DataPartitionId != Guid.Empty)
            {
                query.Append(" AND Tenant_DataPartitionId = @dataPartitionId ");
                
                DbHelper.AddParameter("@dataPartitionId", tenantdetailsearchCondition.DataPartitionId, db, cmd);
            }

            // The nullable flags filter only when they have a value, so null lets either stored
            // value through.
            if (tenantdetailsearchCondition.IsSelfRegistered.HasValue)
            {
                query.Append(" AND Tenant_IsSelfRegistered = @isSelfRegistered");
                
                DbHelper.AddParameter("@isSelfRegistered", tenantdetailsearchCondition.IsSelfRegistered.Value, db, cmd);
            }

            if (tenantdetailsearchCondition.EnableAutoDebit.HasValue)
            {
                query.Append(" AND Tenant_EnableAutoDebit = @enableAutoDebit");
                
                DbHelper.AddParameter("@enableAutoDebit", tenantdetailsearchCondition.EnableAutoDebit.Value, db, cmd);
            }

            // A year of 1900 or less, including the default 0, means no year filter. YEAR()
            // compares the calendar year of the stored creation time.
            if (tenantdetailsearchCondition.CreatedYear > 1900)
            {
                query.Append(" AND YEAR(Tenant_CreatedOn) = @year");
                
                DbHelper.AddParameter("@year", tenantdetailsearchCondition.CreatedYear, db, cmd);
            }

            if (tenantdetailsearchCondition.WithOutPaymentAccount.HasValue)
            {
                // WithOutPaymentAccount true writes NOT IN and false writes IN. Both test against
                // tenants that have an active PaymentAccountSettings row whose StoreKey contains a
                // slash.
                query.AppendFormat(CultureInfo.InvariantCulture, " AND td.Tenant_Code {0} IN (SELECT p.TenantId FROM PaymentAccountSettings AS p WHERE p.Status = 1 AND CHARINDEX('/',p.StoreKey) > 0)", tenantdetailsearchCondition.WithOutPaymentAccount.Value ? "NOT" : string.Empty);
            }

            if (tenantdetailsearchCondition.HasChildTenants.HasValue)
            {
                // Counts the tenant's direct children with a subquery correlated on
                // td.Tenant_Code. A value of true keeps tenants with at least one child, and false
                // keeps tenants with none.
                query.AppendFormat(CultureInfo.InvariantCulture, " AND (SELECT COUNT(t1.Tenant_Code) FROM TenantDetails AS t1 WHERE t1.Tenant_ParentTenantId = td.Tenant_Code) {0} 0", tenantdetailsearchCondition.HasChildTenants.Value ? ">" : "=");
            }

            if (tenantdetailsearchCondition.HasOnlineUsers.HasValue)
            {
                // Counts UserActivity rows for users whose User_TenantId is this tenant. A value
                // of true keeps tenants with any such row, and false keeps tenants with none. The
                // subquery uses the td alias set in FormTenantSearchQuery.
                query.AppendFormat(CultureInfo.InvariantCulture, " AND (SELECT COUNT(ua.UserActivity_Id) FROM UserActivity AS ua INNER JOIN UserDetails ud ON ud.User_UserID = ua.UserActivity_UserId AND ud.User_TenantId = td.Tenant_Code) {0} 0", tenantdetailsearchCondition.HasOnlineUsers.Value ? ">" : "=");
            }
        }


        /// <summary>
        /// Overwrites the editable tenant columns of the row matching Tenant_Code and stamps
        /// UpdatedBy and UpdatedOn. The code string, creation columns, self-registration flag and
        /// data partition are not in the SET list, so they keep their stored values. Every listed
        /// column is written from the entity, so the caller must pass a fully loaded entity rather
        /// than only the changed fields.
        /// </summary>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            TenantDetails cde = (TenantDetails)dataUpdateRequest.Entity;

            StringBuilder query = new StringBuilder();
            query.Append("UPDATE TenantDetails SET Tenant_Name = @tenantname,Tenant_Description = @description")
            .Append(",Tenant_URL = @tenantURL, Tenant_AddressID = @AddrId, Tenant_Website = @website")
            .Append(",Tenant_ContactID = @contactId, Tenant_BillingType = @billingType, Tenant_PaymentTypeCode = @paymentType")
            .Append(",Tenant_BillOther = @billOther,Tenant_BillingContactID = @billingContactId, Tenant_BillingAddressID = @billingAddrId")
            .Append(",Tenant_IsProductAdmin=@isProductAdmin, Tenant_ApprovalStatus = @approvalStatus,Tenant_UpdatedOn = @updateOn")
            .Append(",Tenant_UpdatedBy = @updateBy,Tenant_Status=@status, Tenant_Size = @Tenantsize")
            .Append(",Tenant_EnableAutoDebit=@enableAutoDebit")
            ;

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder(" Tenant_Code = @tenantid");
            // The row is matched on TenantCode, not on Identifier; GetTenantDetailsFromReader
            // fills both from Tenant_Code.
            updateQuery.AddParameter("@tenantid", cde.TenantCode);
            updateQuery.AddParameter("@tenantname", cde.TenantName);
            updateQuery.AddNullableParameter("@description", cde.Description);
            updateQuery.AddNullableParameter("@tenantURL", cde.URL);
            updateQuery.AddNullableParameter("@AddrId", cde.AddressID);
            updateQuery.AddNullableParameter("@website", cde.Website);
            updateQuery.AddNullableParameter("@contactId", cde.ContactId);
            updateQuery.AddNullableParameter("@billingType", cde.BillingType);
            updateQuery.AddNullableParameter("@paymentType", cde.PaymentType);
            updateQuery.AddParameter("@billOther", cde.BillOther);
            updateQuery.AddNullableParameter("@billingContactId", cde.BillingContactId);
            updateQuery.AddNullableParameter("@billingAddrId", cde.BillingAddressId);
            updateQuery.AddParameter("@isProductAdmin", cde.IsProductAdmin);
            updateQuery.AddParameter("@updateBy", UserIdentity.UserId);
            updateQuery.AddParameter("@updateOn", DateTime.Now);
            // As on insert, a null Status is written as true.
            updateQuery.AddParameter("@status", cde.Status ?? true);
            updateQuery.AddParameter("@approvalStatus", cde.ApprovalStatus);
            updateQuery.AddParameter("@parentTenantId", cde.ParentTenantId);
            updateQuery.AddNullableParameter("@tenantSize", cde.CompanySize);
            updateQuery.AddParameter("@enableAutoDebit", cde.EnableAutoDebit);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());

            // Elevates the privilege to update tenant details
            Context.ElevatePrivilege();
            dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
            Context.ClearPrivilegeElevation();
        }


        /// <summary>
        /// Removes the TenantDetails row for the request Identifier. This statement touches no
        /// other table; PermanentDeleteTenantDetailsChild handles the rows that belong to the
        /// tenant elsewhere.
        /// </summary>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = new StringBuilder("Delete from  TenantDetails ");
            deleteQuery.Condition = new StringBuilder(" Tenant_Code = @tenantid");
            deleteQuery.AddParameter("@tenantid", dataDeleteRequest.Identifier);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());

            // Elevates the privilege to delete tenant
            Context.ElevatePrivilege();
            dbAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery);
            Context.ClearPrivilegeElevation();
        }


        /// <summary>
        /// Keeps the row and sets Tenant_Status to 0, so the lookups in this class that require
        /// Tenant_Status = 1 no longer return it. The statement is an UPDATE passed through a
        /// DeleteQuery, whose Condition supplies the Tenant_Code match.
        /// </summary>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            StringBuilder query = new StringBuilder("Update TenantDetails set Tenant_Status = 0 ");

            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = query;
            deleteQuery.Condition = new StringBuilder(" Tenant_Code = @tenantid");
            deleteQuery.AddParameter("@tenantid", dataDeleteRequest.Identifier);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());

            // Elevates the privilege to deactivate the tenant details
            Context.ElevatePrivilege();
            dbAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery);
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Maps a tenant code string to its Tenant_Code. Convert.ToString turns both the null that
        /// ExecuteScalar gives when no row matches and a DBNull into an empty string, so a missing
        /// tenant comes back as an empty string rather than null.
        /// </summary>
        public string GetTenantIdFromTenantCode(string tenantCodeString)
        {
            string query = "SELECT Tenant_Code FROM TenantDetails WHERE Tenant_CodeString = @tenantCodeString";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = query;

            DbHelper.AddParameter("@tenantCodeString", tenantCodeString, db, cmd);
            return Convert.ToString(db.ExecuteScalar(cmd));
        }
        public void PermanentDeleteTenantDetailsChild(string tenantId, string userConnectionString)
        {
            StringBuilder query = new StringBuilder();
            query.Append("Delete Metering where Metering_TenantID=@tenantId; ");
            query.Append("Delete EntityFields where EntityFields_TenantId=@tenantId; ");
            query.Append("Delete DataViewFieldProperties where FieldProperties_TenantID=@tenantId; ");
            query.Append("Delete PickupListValue where PickupListValue_TenantCode=@tenantId; ");
            query.Append("Delete PickupList_Country where PickupListValue_TenantCode=@tenantId; ");
            query.Append("Delete PickupList where PickupList_TenantCode=@tenantId;");
            query.Append("Delete RolePrivileges where RolePrivilege_TenantID=@tenantId; ");
            query.Append("Delete RoleFeature where RoleFeature_TenantID=@tenantId; ");
            query.Append("Delete RoleSetting where RoleSetting_RoleID in (select Role_ID from Roles where Role_TenantCode=@tenantId); ");
            query.Append("Delete UserRoles where UserRole_RoleID in (select Role_ID from Roles where Role_TenantCode=@tenantId); ");
            query.Append("Delete Roles where Role_TenantCode=@tenantId; ");
            query.Append("Delete LicenseModule where LicenseModule_TenantLicenseCode in (select TenantLicense_Code from TenantLicense where TenantLicense_TenantID=@tenantId); ");
            query.Append("Delete LicenseFeature where LicenseFeature_TenantLicenseCode in (select TenantLicense_Code from TenantLicense where TenantLicense_TenantID=@tenantId); ");
            query.Append("Delete LicenseUsage where LicenseUsage_TenantLicenseCode in (select TenantLicense_Code from TenantLicense where TenantLicense_TenantID=@tenantId); ");
            query.Append("Delete TenantLicense where TenantLicense_TenantID=@tenantId; ");
            query.Append("Delete TenantSetting where TenantSetting_TenantID=@tenantId; ");
            query.Append("Delete from TenantDetailsTenantType where TenantDetailsTenantType_Tenant_Code=@tenantId;");
            // UserService rows are found through UserDetails and Membership. This statement sits
            // in the main batch, which runs before the user statements that remove those rows.
            query.Append("Delete from UserService where UserService_UserId IN (SELECT User_UserId From UserDetails WHERE User_MembershipId IN (SELECT Membership_Id FROM Membership WHERE Membership_TenantId = @tenantId));");
            query.Append("DELETE FROM DataViewFields where DataViewField_ExtendedTenantCode = @tenantId;");
            query.Append("DELETE FROM ScheduleJobs where ScheduleJobs_ScheduleId IN (SELECT schedule_id from Schedules where Schedule_TenantId = @tenantId);");
            query.Append("DELETE FROM Schedules where Schedule_TenantId = @tenantId;");
            // The user-side statements are kept separate because they run either in the main batch
            // or against the database built from userConnectionString. UserSetting, Address,
            // UserPasswordExpiration and UserDetails all look up Membership, so Membership is
            // deleted last.
            StringBuilder queryForUserConnectionString = new StringBuilder();
            queryForUserConnectionString.Append("DELETE FROM UserDetailExtn where UserDetailExtn_TenantId = @tenantId;");
            queryForUserConnectionString.Append("DELETE FROM AddressExtn where AddressExtn_TenantId = @tenantId;");
            queryForUserConnectionString.Append("DELETE FROM UserSetting where UserSetting_UserId IN (SELECT User_UserId From UserDetails WHERE User_MembershipId IN (SELECT Membership_Id FROM Membership WHERE Membership_TenantId = @tenantId));");
            queryForUserConnectionString.Append("DELETE FROM Address where address_id in (SELECT user_addressid from userdetails where user_membershipid in (SELECT Membership_Id FROM Membership WHERE Membership_TenantId = @tenantId));");
            queryForUserConnectionString.Append("DELETE FROM UserPasswordExpiration where Expiration_Membership_Id IN (SELECT Membership_Id FROM Membership WHERE Membership_TenantId = @tenantId);");
            queryForUserConnectionString.Append("DELETE FROM UserDetails where User_MembershipId IN (SELECT Membership_Id FROM Membership WHERE Membership_TenantId = @tenantId);");
            queryForUserConnectionString.Append("DELETE FROM Membership WHERE Membership_TenantId=@tenantid;");
            // With no user connection string, the user statements are appended to the main batch
            // and run in the same ExecuteNonQuery call.
            if (string.IsNullOrEmpty(userConnectionString))
            {
                query.Append(queryForUserConnectionString);
            }
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;
            // A single @tenantId parameter serves every statement in the batch.
            DbParameter paramTenantId = db.DbProviderFactory.CreateParameter();
            paramTenantId.ParameterName = "@tenantId";
            paramTenantId.Value = tenantId;
            dbCommand.Parameters.Add(paramTenantId);
            db.ExecuteNonQuery(dbCommand);
            // With a user connection string, the user statements run as a second ExecuteNonQuery
            // after the main batch, on a Database built from that string and with its own
            // @tenantId parameter.
            if (!string.IsNullOrEmpty(userConnectionString))
            {
                Database dbUserConnection = CelloDbFactory.CreateDataBase(userConnectionString);
                dbCommand = dbUserConnection.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = queryForUserConnectionString.ToString();
                dbCommand.CommandType = CommandType.Text;
                paramTenantId = dbUserConnection.DbProviderFactory.CreateParameter();
                paramTenantId.ParameterName = "@tenantId";
                paramTenantId.Value = tenantId;
                dbCommand.Parameters.Add(paramTenantId);
                dbUserConnection.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Returns true when any tenant already uses the code string. Unlike the name, website and
        /// URL checks, there is no tenant id to exclude.
        /// </summary>
        public bool CheckDuplicateTenantCode(string tenantCodeString)
        {
            string query = "SELECT COUNT(Tenant_Code) FROM TenantDetails WHERE Tenant_CodeString = @tenantCodeString";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = query;

            DbHelper.AddParameter("@tenantCodeString", tenantCodeString, db, cmd);
            return Convert.ToInt32(db.ExecuteScalar(cmd)) > 0;
        }

        /// <summary>
        /// Returns true when another tenant already has the name. A non-empty tenantId leaves that
        /// tenant out of the count, so an edit can keep its own name. An empty tenantId checks
        /// every tenant, as for a new one.
        /// </summary>
        public bool CheckDuplicateTenantName(string tenantName, string tenantId)
        {
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            string query = "SELECT COUNT(Tenant_Code) FROM TenantDetails WHERE Tenant_Name = @tenantName";
            if (!string.IsNullOrEmpty(tenantId))
            {
                query += " AND Tenant_Code != @tenantId";
                DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);

            }
            dbCommand.CommandText = query;

            DbHelper.AddParameter("@tenantName", tenantName, db, dbCommand);
            return Convert.ToInt32(db.ExecuteScalar(dbCommand)) > 0;
        }

        /// <summary>
        /// Same pattern as the name check, applied to Tenant_Website; a non-empty tenantId excludes
        /// that tenant from the count.
        /// </summary>
        public bool CheckDuplicateWebsite(string website, string tenantId)
        {

            string query = "SELECT COUNT(Tenant_Code) FROM TenantDetails WHERE Tenant_Website = @website";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            if (!string.IsNullOrEmpty(tenantId))
            {
                query += " AND Tenant_Code != @tenantId";
                DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);

            }
            dbCommand.CommandText = query;

            DbHelper.AddParameter("@website", website, db, dbCommand);
            return Convert.ToInt32(db.ExecuteScalar(dbCommand)) > 0;
        }
        /// <summary>
        /// Same pattern as the name check, applied to Tenant_URL; a non-empty tenantId excludes
        /// that tenant from the count.
        /// </summary>
        public bool CheckDuplicateURL(string url, string tenantId)
        {
            string query = "SELECT COUNT(Tenant_Code) FROM TenantDetails WHERE Tenant_URL = @url";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query;

            if (!string.IsNullOrEmpty(tenantId))
            {
                query += " AND Tenant_Code != @tenantId";
                DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);

            }
            dbCommand.CommandText = query;

            DbHelper.AddParameter("@url", url, db, dbCommand);
            return Convert.ToInt32(db.ExecuteScalar(dbCommand)) > 0;
        }

        /// <summary>
        /// Returns the first tenant with the given URL, or null. It reads through Database
        /// directly, without the privilege calls or the FetchQuery that DoFetch uses.
        /// </summary>
        public TenantDetails GetTenantDetailsByURL(string url)
        {
            string query = "SELECT * FROM TenantDetails WHERE Tenant_URL = @url;";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query;

            DbHelper.AddParameter("@url", url, db, dbCommand);
            using (IDataReader dr = db.ExecuteReader(dbCommand))
            {
                if (dr.Read())
                {
                    return GetTenantDetailsFromReader(dr);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first tenant with the given code string, or null, reading the same way as
        /// GetTenantDetailsByURL.
        /// </summary>
        public TenantDetails GetTenantDetailsByTenantCodeString(string tenantCodeString)
        {
            string query = "SELECT * FROM TenantDetails WHERE Tenant_CodeString = @tenantCodeString;";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query;

            DbHelper.AddParameter("@tenantCodeString", tenantCodeString, db, dbCommand);
            using (IDataReader dr = db.ExecuteReader(dbCommand))
            {
                if (dr.Read())
                {
                    return GetTenantDetailsFromReader(dr);
                }
            }
            return null;
        }

        public Dictionary<string, TenantDetails> GetTenantDetails(string[] tenantIds)
        {
            StringBuilder selectCondition = new StringBuilder("SELECT * FROM TenantDetails ");

            StringBuilder filterCondition = new StringBuilder(" Tenant_Code IN (" + GetInParameterNames("@tenantIdItem", tenantIds) + ") AND Tenant_Status = 1");

            Dictionary<string, TenantDetails> lTenants = new Dictionary<string, TenantDetails>();
            // The query is scoped with UserIdentity.TenantID rather than a tenant taken from a
            // request.
            FetchQuery fetchQuery = new FetchQuery("Tenant", FetchType.Static, GetConnectionStringName(), UserIdentity.TenantID);
            fetchQuery.SelectCondition = selectCondition;
            fetchQuery.FilterCondition = filterCondition;
            AddInParameters("@tenantIdItem", tenantIds, fetchQuery);

            DBAccess dbaccess = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to read tenant data
            Context.ElevatePrivilege();
            using (IDataReader reader = dbaccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                Context.ClearPrivilegeElevation();
                while (reader.Read())
                {
                    TenantDetails td = GetTenantDetailsFromReader(reader) as TenantDetails;
                    if (!lTenants.ContainsKey(td.TenantCode))
                        lTenants.Add(td.TenantCode, td);
                }
                return lTenants;
            }
        }
        /// <summary>
        /// Same lookup as GetTenantDetails(string[]), but read through Database directly and mapped
        /// with the reduced mapper. Only TenantCode, Identifier, TenantCodeString, TenantName, URL
        /// and Description are filled on each result.
        /// </summary>
        public Dictionary<string, TenantDetails> GetTenantDetailsForShareUsers(string[] tenantIds)
        {
            StringBuilder selectCondition = new StringBuilder("SELECT * FROM TenantDetails where Tenant_Code IN (" + GetInParameterNames("@tenantIdItem", tenantIds) + ") AND Tenant_Status = 1");

            Dictionary<string, TenantDetails> lTenants = new Dictionary<string, TenantDetails>();
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName(), null);
            DbCommand selectCmd = db.DbProviderFactory.CreateCommand();
            selectCmd.CommandText = selectCondition.ToString();
            selectCmd.CommandType = CommandType.Text;
            AddInParameters("@tenantIdItem", tenantIds, db, selectCmd);
            using (IDataReader reader = db.ExecuteReader(selectCmd))
            {
                Context.ClearPrivilegeElevation();
                while (reader.Read())
                {
                    TenantDetails td = GetTenantDetailsForShareUsersFromReader(reader) as TenantDetails;
                    if (!lTenants.ContainsKey(td.TenantCode))
                        lTenants.Add(td.TenantCode, td);
                }
                return lTenants;
            }
        }
        public Dictionary<string, TenantDetails> GetTenantDetails(DataSearchRequest dataSearchRequest)
        {
            TenantDetailsSearchCondition tenantDetailsSearchCondition = dataSearchRequest.SearchCondition as TenantDetailsSearchCondition;

            FetchQuery fetchQuery = new FetchQuery("Tenant", FetchType.Static, GetConnectionStringName(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope, dataSearchRequest.OperationalTenantId);

            StringBuilder selectCondition = new StringBuilder("SELECT * FROM TenantDetails as TD");

            StringBuilder filterCondition = new StringBuilder(" TD.Tenant_Status=@status");

            if (tenantDetailsSearchCondition.Status)
            {

                filterCondition.Append(" AND TD.Tenant_ApprovalStatus = @approvalStatus");
                fetchQuery.AddParameter("@approvalStatus", "Approved");
            }

            // @status is added in both cases, because the filter text always tests it.
            fetchQuery.AddParameter("@status", tenantDetailsSearchCondition.Status);
            fetchQuery.SelectCondition = selectCondition;
            fetchQuery.FilterCondition = filterCondition;

            DBAccess dbaccess = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to read tenant data
            Context.ElevatePrivilege();

            using (IDataReader dr = dbaccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {

                Context.ClearPrivilegeElevation();
                Dictionary<string, TenantDetails> lTenants = new Dictionary<string, TenantDetails>();
                while (dr.Read())
                {
                    TenantDetails td = GetTenantDetailsFromReader(dr) as TenantDetails;

                    if (!lTenants.ContainsKey(td.TenantCode))
                        lTenants.Add(td.TenantCode, td);
                }
                return lTenants;

                
            }
        }
        /// <summary>
        /// Sets the approval status and stamps UpdatedBy, with UpdatedOn taken from the database
        /// clock through getdate(). Only the exact value Approved also sets Tenant_Status to true.
        /// Any other value, or a different casing, leaves the status column unchanged.
        /// approvalStatus must not be null, because Equals is called on it.
        /// </summary>
        public void UpdateApprovalStatus(string tenantId, string approvalStatus)
        {
            StringBuilder query = new StringBuilder();

            query.Append("UPDATE TenantDetails  SET Tenant_ApprovalStatus=@approvalStatus, "
                + (approvalStatus.Equals("Approved") ? " Tenant_Status=@status, " : string.Empty)
                + " Tenant_UpdatedBy=@updatedBy,  Tenant_UpdatedOn=getdate() ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder(" Tenant_Code=@tenantId ");

            DbParameter dbParam = updateQuery.CreateParameter();
            dbParam.ParameterName = "@tenantId";
            dbParam.Value = tenantId;
            updateQuery.AddParameter(dbParam);

            dbParam = updateQuery.CreateParameter();
            dbParam.ParameterName = "@approvalStatus";
            dbParam.Value = approvalStatus;
            updateQuery.AddParameter(dbParam);

            // The status parameter is added under the same Equals test that wrote its assignment
            // into the SET text, so the text and the parameter list stay in step.
            if (approvalStatus.Equals("Approved"))
            {
                dbParam = updateQuery.CreateParameter();
                dbParam.ParameterName = "@status";
                dbParam.Value = true;
                updateQuery.AddParameter(dbParam);
            }

            dbParam = updateQuery.CreateParameter();
            dbParam.ParameterName = "@updatedBy";
            dbParam.Value = UserIdentity.UserId;
            updateQuery.AddParameter(dbParam);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());

            // Elevates the privilege to update approval status
            Context.ElevatePrivilege();
            dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
            Context.ClearPrivilegeElevation();
        }


        /// <summary>
        /// Lists the active tenants linked to one role through active RoleTenant rows, where the
        /// role itself is active. Results are keyed by TenantCode, and rows with an empty code are
        /// skipped.
        /// </summary>
        public Dictionary<string, TenantDetails> GetTenantsByRole(string roleId)
        {
            Dictionary<string, TenantDetails> lRoleTenants = new Dictionary<string, TenantDetails>();

            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("select TD.* from TenantDetails as TD inner join RoleTenant as RT ");
            selectCondition.Append("on TD.Tenant_Code = RT.RoleTenant_TenantCode ");
            selectCondition.Append("and TD.Tenant_Status = 1 and RT.RoleTenant_Status = 1 ");
            selectCondition.Append("inner join Roles as R on RT.RoleTenant_RoleId = R.Role_ID ");
            selectCondition.Append("and R.Role_Status =1 ");

            FetchQuery fetchQuery = new FetchQuery("Tenant", FetchType.Static, GetConnectionStringName(), string.Empty);
            fetchQuery.SelectCondition = selectCondition;
            fetchQuery.FilterCondition = new StringBuilder(" R.Role_ID = @roleId");
            fetchQuery.AddParameter("@roleId", roleId);

            DBAccess dbaccess = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to read tenant data
            Context.ElevatePrivilege();
            using (IDataReader dr = dbaccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                while (dr.Read())
                {
                    TenantDetails td = new TenantDetails();
                    td = GetTenantDetailsFromReader(dr);
                    if (!string.IsNullOrEmpty(td.TenantCode) && !lRoleTenants.ContainsKey(td.TenantCode))
                    {
                        lRoleTenants.Add(td.TenantCode, td);
                    }
                }
                // Here the elevation is cleared after all rows are read, not as soon as the reader
                // opens as in DoFetch.
                Context.ClearPrivilegeElevation();
              
            }
            return lRoleTenants;
        }

        /// <summary>
        /// Gets The tenants by group of roles
        /// </summary>
        /// <param name="roleIds"></param>
        /// <returns></returns>
        public Dictionary<string, TenantDetails> GetTenantsByRoles(string[] roleIds)
        {
            Dictionary<string, TenantDetails> lRoleTenants = new Dictionary<string, TenantDetails>();
            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("select TD.* from TenantDetails as TD inner join RoleTenant as RT ");
            selectCondition.Append("on TD.Tenant_Code = RT.RoleTenant_TenantCode ");
            selectCondition.Append("and TD.Tenant_Status = 1 and RT.RoleTenant_Status = 1 ");
            selectCondition.Append("inner join Roles as R on RT.RoleTenant_RoleId = R.Role_ID ");
            selectCondition.Append("and R.Role_Status =1 ");

            FetchQuery fetchQuery = new FetchQuery("Tenant", FetchType.Static, GetConnectionStringName(), string.Empty);
            fetchQuery.SelectCondition = selectCondition;
            // Each role id becomes one @roleIdItem parameter. A tenant linked through several of
            // the roles is added only once, because the dictionary is keyed by TenantCode.
            fetchQuery.FilterCondition = new StringBuilder(" R.Role_ID in (" + GetInParameterNames("@roleIdItem", roleIds) + ")");
            AddInParameters("@roleIdItem", roleIds, fetchQuery);

            DBAccess dbaccess = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to read tenant data
            Context.ElevatePrivilege();
            using (IDataReader reader = dbaccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                while (reader.Read())
                {
                    TenantDetails td = new TenantDetails();
                    td = GetTenantDetailsFromReader(reader);
                    if (!string.IsNullOrEmpty(td.TenantCode) && !lRoleTenants.ContainsKey(td.TenantCode))
                    {
                        lRoleTenants.Add(td.TenantCode, td);
                    }
                }
                Context.ClearPrivilegeElevation();
               
            }
            return lRoleTenants;
        }

        /// <summary>
        /// Adds a RoleTenant link between the role and each given tenant that does not already have
        /// an active link. Existing links are left in place, and none are removed. Example: for
        /// tenant ids A, B and C with an active link to A, rows are inserted for B and C.
        /// </summary>
        public void UpdateRoleTenants(string roleId, string[] tenantIds)
        {
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);

            // The ids are filtered first, so a repeated call does not create a second active row
            // for the same role and tenant.
            tenantIds = GetValidatedTenantIdsByRoleId(roleId, tenantIds);

            foreach (string tenantId in tenantIds)
            {
                InsertRoleTenant(roleId, tenantId);
            }

        }

        /// <summary>
        /// Removes the RoleTenant rows for the role and the listed tenants in one DELETE, whatever
        /// their status.
        /// </summary>
        public void DeleteRoleTenants(string roleId, string[] tenantIds)
        {
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);

            String tenantIdString = GetInParameterNames("@tenantIdItem", tenantIds);
            string query = string.Empty;
            query = "Delete from RoleTenant where RoleTenant_RoleId=@roleId and RoleTenant_TenantCode in (" + tenantIdString + ")";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter paramRoleId = db.DbProviderFactory.CreateParameter();
            paramRoleId.ParameterName = "@roleId";
            paramRoleId.Value = roleId;
            dbCommand.Parameters.Add(paramRoleId);
            AddInParameters("@tenantIdItem", tenantIds, db, dbCommand);
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Lists the active tenants a user can manage through active UserRoleTenant rows. These
        /// rows hang off the user's active UserRoles and were assigned by the given tenant. Results
        /// are keyed by TenantCode, so a tenant reached through several roles appears once.
        /// </summary>
        public Dictionary<string, TenantDetails> GetManageableTenantsForUserAssignedByTenant(string userId, string roleAssigningTenantId)
        {
            StringBuilder query = new StringBuilder();
            query.Append("select TD.* from TenantDetails as TD inner join UserRoleTenant as URT ");
            query.Append("on TD.Tenant_Code = URT.UserRoleTenant_StratifiedTenantId and TD.Tenant_Status = 1 and URT.UserRoleTenant_Status = 1 ");
            query.Append("inner join UserRoles as UR on URT.UserRoleTenant_UserRoleId = UR.UserRole_ID ");
            query.Append("and UR.UserRole_Status =1 ");

            FetchQuery fetchQuery = new FetchQuery("Tenant", FetchType.Static, GetConnectionStringName(), string.Empty);
            fetchQuery.SelectCondition = query;
            fetchQuery.FilterCondition = new StringBuilder(" UR.UserRole_UserID = @userId AND UserRoleTenant_RoleAssigningTenantId=@assignedTenantId");
            fetchQuery.AddParameter("@userId", userId);
            fetchQuery.AddParameter("@assignedTenantId", roleAssigningTenantId);

            DBAccess dbaccess = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to read tenant data
            Context.ElevatePrivilege();
            using (IDataReader dr = dbaccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                Dictionary<string, TenantDetails> lRoleTenants = new Dictionary<string, TenantDetails>();

                while (dr.Read())
                {
                    TenantDetails td = new TenantDetails();
                    td = GetTenantDetailsFromReader(dr);
                    if (!string.IsNullOrEmpty(td.TenantCode) && !lRoleTenants.ContainsKey(td.TenantCode))
                    {
                        lRoleTenants.Add(td.TenantCode, td);
                    }
                }
                Context.ClearPrivilegeElevation();
               
                return lRoleTenants;
            }
        }

        /// <summary>
        /// Lists the active tenants linked to one UserRoles row, found by its UserRole_ID rather
        /// than by user and role.
        /// </summary>
        public Dictionary<string, TenantDetails> GetTenantsByUserRole(string userRoleId)
        {
            StringBuilder query = new StringBuilder();
            query.Append("select TD.* from TenantDetails as TD inner join UserRoleTenant as URT ");
            query.Append("on TD.Tenant_Code = URT.UserRoleTenant_StratifiedTenantId ");
            query.Append("and TD.Tenant_Status = 1 and URT.UserRoleTenant_Status = 1 ");
            query.Append("inner join UserRoles as UR on URT.UserRoleTenant_UserRoleId = UR.UserRole_ID ");
            query.Append("and UR.UserRole_Status =1 ");

            FetchQuery fetchQuery = new FetchQuery("Tenant", FetchType.Static, GetConnectionStringName(), string.Empty);
            fetchQuery.SelectCondition = query;
            fetchQuery.FilterCondition = new StringBuilder(" UR.UserRole_ID = @userRoleId");
            fetchQuery.AddParameter("@userRoleId", userRoleId);

            DBAccess dbaccess = new DBAccess(GetConnectionStringName());
            // Elevates the privilege to read tenant data
            Context.ElevatePrivilege();
            using (IDataReader dr = dbaccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {

                Dictionary<string, TenantDetails> lRoleTenants = new Dictionary<string, TenantDetails>();

                while (dr.Read())
                {
                    TenantDetails td = new TenantDetails();
                    td = GetTenantDetailsFromReader(dr);
                    if (!string.IsNullOrEmpty(td.TenantCode) && !lRoleTenants.ContainsKey(td.TenantCode))
                    {
                        lRoleTenants.Add(td.TenantCode, td);
                    }
                }
                Context.ClearPrivilegeElevation();
                return lRoleTenants;
                
            }
        }

        /// <summary>
        /// Forwards with no assigning-tenant filter.
        /// </summary>
        public Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId)
        {
            return GetTenantsByUserRole(userId, roleId, null);
        }

        /// <summary>
        /// Lists the active tenants linked to the user's active assignment of roleId. When
        /// roleAssignedTenantId is empty, the AND clause is left out and links from any assigning
        /// tenant count. This form reads through Database directly, without the privilege calls.
        /// </summary>
        public Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId, string roleAssignedTenantId)
        {
            Dictionary<string, TenantDetails> lRoleTenants = new Dictionary<string, TenantDetails>();

            StringBuilder query = new StringBuilder();

            query.Append("select TD.* from TenantDetails as TD inner join UserRoleTenant as URT ");
            query.Append("on TD.Tenant_Code = URT.UserRoleTenant_StratifiedTenantId and TD.Tenant_Status = 1 and ");
            query.Append("URT.UserRoleTenant_Status = 1 inner join UserRoles as UR on URT.UserRoleTenant_UserRoleId = UR.UserRole_ID ");
            query.Append("and UR.UserRole_Status = 1 where UR.UserRole_RoleID=@roleId and UR.UserRole_UserID=@userId ");
            query.Append(string.IsNullOrEmpty(roleAssignedTenantId) ? string.Empty : "AND URT.UserRoleTenant_RoleAssigningTenantId = @assignedTenantId");

            Database dbUserType = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommandUserType = dbUserType.DbProviderFactory.CreateCommand();
            dbCommandUserType.CommandText = query.ToString();
            dbCommandUserType.CommandType = CommandType.Text;

            DbHelper.AddParameter("@roleId", roleId, dbUserType, dbCommandUserType);
            DbHelper.AddParameter("@userId", userId, dbUserType, dbCommandUserType);
            DbHelper.AddNullableStringParameter("@assignedTenantId", roleAssignedTenantId, dbUserType, dbCommandUserType, false);

            using (IDataReader dr = dbUserType.ExecuteReader(dbCommandUserType))
            {
                while (dr.Read())
                {
                    TenantDetails td = new TenantDetails();
                    td = GetTenantDetailsFromReader(dr);
                    if (!string.IsNullOrEmpty(td.TenantCode) && !lRoleTenants.ContainsKey(td.TenantCode))
                    {
                        lRoleTenants.Add(td.TenantCode, td);
                    }
                }
                return lRoleTenants;
            }
        }

        public Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId)
        {
            Dictionary<string, TenantDetails> lRoleTenants = new Dictionary<string, TenantDetails>();

            StringBuilder queryString = new StringBuilder();

            queryString.Append("select TD.* from TenantDetails as TD inner join UserRoleTenant as URT on TD.Tenant_Code = URT.UserRoleTenant_StratifiedTenantId ");
            queryString.Append("and TD.Tenant_Status = 1 and URT.UserRoleTenant_Status = 1 inner join UserRoles as UR on ");
            queryString.Append("URT.UserRoleTenant_UserRoleId = UR.UserRole_ID and UR.UserRole_Status = 1 ");
            queryString.Append("where UR.UserRole_RoleID in (" + GetInParameterNames("@roleIdItem", roleIds) + ") and UR.UserRole_UserID=@userId ");
            queryString.Append(string.IsNullOrEmpty(roleAssignedTenantId) ? string.Empty : " AND URT.UserRoleTenant_RoleAssigningTenantId=@assignedTenantId");

            Database dbUserType = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommandUserType = dbUserType.DbProviderFactory.CreateCommand();
            dbCommandUserType.CommandText = queryString.ToString();
            dbCommandUserType.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userId", userId, dbUserType, dbCommandUserType);
            DbHelper.AddNullableStringParameter("@assignedTenantId", roleAssignedTenantId, dbUserType, dbCommandUserType, false);
            AddInParameters("@roleIdItem", roleIds, dbUserType, dbCommandUserType);

            using (IDataReader dr = dbUserType.ExecuteReader(dbCommandUserType))
            {
                while (dr.Read())
                {
                    TenantDetails td = new TenantDetails();
                    td = GetTenantDetailsFromReader(dr);
                    if (!string.IsNullOrEmpty(td.TenantCode) && !lRoleTenants.ContainsKey(td.TenantCode))
                    {
                        lRoleTenants.Add(td.TenantCode, td);
                    }
                }
                return lRoleTenants;
            }
        }

        /// <summary>
        /// Forwards with no assigning-tenant filter.
        /// </summary>
        public Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds)
        {
            return this.GetTenantsByUserRoles(userId, roleIds, null);
        }

        public IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId)
        {
            return this.GetOtherTenantUserRolesByTenantAndUserId(otherTenantId, userId, null);
        }

        /// <summary>
        /// Returns the role ids the user holds in another tenant, taken from active UserRoles rows
        /// that have active UserRoleTenant links to that stratified tenant. The inner join to
        /// UserDetails means a user without a UserDetails row gets no roles. A role linked more
        /// than once can appear more than once, because the results go into a list.
        /// </summary>
        public IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId, string roleAssigningTenantId)
        {
            StringBuilder query = new StringBuilder();

            query.Append("Select UserRole_RoleID From UserRoles ");
            query.Append("inner join UserDetails on User_UserID = UserRole_UserID inner join UserRoleTenant on UserRole_ID = UserRoleTenant_UserRoleId ");
            query.Append(" where UserRoleTenant_StratifiedTenantId=@linkedTenantId AND UserRole_UserID = @userid AND UserRole_Status =1 AND UserRoleTenant_Status = 1 ");
            query.Append(string.IsNullOrEmpty(roleAssigningTenantId) ? string.Empty : " AND UserRoleTenant_RoleAssigningTenantId=@assignedTenantId ");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbParameter paramUserId = db.DbProviderFactory.CreateParameter();
            paramUserId.ParameterName = "@userid";
            paramUserId.Value = userId;

            dbCommand.Parameters.Add(paramUserId);

            DbParameter linkedTenantId = db.DbProviderFactory.CreateParameter();
            linkedTenantId.ParameterName = "@linkedTenantId";
            linkedTenantId.Value = otherTenantId;

            dbCommand.Parameters.Add(linkedTenantId);

            // The assigning-tenant parameter is added only when its clause was written, which
            // keeps the text and the parameters in step.
            if (!string.IsNullOrEmpty(roleAssigningTenantId))
            {
                DbParameter paramRoleAssigningTenantId = db.DbProviderFactory.CreateParameter();
                paramRoleAssigningTenantId.ParameterName = "@assignedTenantId";
                paramRoleAssigningTenantId.Value = roleAssigningTenantId;

                dbCommand.Parameters.Add(paramRoleAssigningTenantId);
            }
            using (IDataReader reader = db.ExecuteReader(dbCommand))
            {

                List<String> rolesId = new List<String>();

                while (reader.Read())
                {
                    rolesId.Add(reader["UserRole_RoleID"].ToString());
                }
                return rolesId;
            }
        }

        public IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId)
        {
            return this.GetOtherTenantUserRolesByTenantAndUserId(otherTenantIds, userId, null);
        }

        /// <summary>
        /// Same lookup for several tenants at once, grouped by stratified tenant id. A tenant with
        /// no matching rows gets no key, so not every requested id has to be present in the result.
        /// </summary>
        public IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId, string roleAssigningTenantId)
        {
            StringBuilder query = new StringBuilder("Select UserRoleTenant_StratifiedTenantId,UserRole_RoleID From UserRoles ");
            query.Append(" inner join UserDetails on User_UserID = UserRole_UserID inner join UserRoleTenant on UserRole_ID = UserRoleTenant_UserRoleId ");
            query.Append(" where UserRoleTenant_StratifiedTenantId IN(" + GetInParameterNames("@otherTenantIdItem", otherTenantIds) + ") AND UserRole_UserID = @userid ");
            query.Append(" AND UserRole_Status =1 AND UserRoleTenant_Status = 1 ");
            query.Append(string.IsNullOrEmpty(roleAssigningTenantId) ? string.Empty : " AND UserRoleTenant_RoleAssigningTenantId=@assignedTenantId");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userId", userId, db, dbCommand);
            DbHelper.AddNullableStringParameter("@assignedTenantId", roleAssigningTenantId, db, dbCommand, false);
            AddInParameters("@otherTenantIdItem", otherTenantIds, db, dbCommand);
            using (IDataReader reader = db.ExecuteReader(dbCommand))
            {
                Dictionary<string, List<string>> rolesByTenantsId = new Dictionary<string, List<string>>();

                while (reader.Read())
                {
                    string tenantId = reader["UserRoleTenant_StratifiedTenantId"].ToString();
                    // A tenant's list is created on its first row, and later rows append to it.
                    // Example: rows (T1,R1), (T1,R2), (T2,R1) give T1 with R1 and R2, and T2 with
                    // R1.
                    if (!rolesByTenantsId.ContainsKey(tenantId))
                        rolesByTenantsId.Add(tenantId, new List<string>());
                    rolesByTenantsId[tenantId].Add(reader["UserRole_RoleID"].ToString());
                }
                return rolesByTenantsId;
            }
        }

        /// <summary>
        /// Groups the user's active tenants by role: the outer key is the role id, and the inner
        /// dictionary maps TenantCode to tenant. The assigning-tenant clause is part of the first
        /// join's ON text, so it filters UserRoleTenant rows before the UserRoles join.
        /// </summary>
        public Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId)
        {
            StringBuilder queryString = new StringBuilder();

            queryString.Append("select TD.*,UR.UserRole_RoleID from TenantDetails as TD ");
            queryString.Append("inner join UserRoleTenant as URT on TD.Tenant_Code = URT.UserRoleTenant_StratifiedTenantId ");
            queryString.Append("and TD.Tenant_Status = 1 and URT.UserRoleTenant_Status = 1 ");
            queryString.Append(string.IsNullOrEmpty(roleAssignedTenantId) ? string.Empty : "AND URT.UserRoleTenant_RoleAssigningTenantId=@assignedTenantId");
            queryString.Append(" inner join UserRoles as UR on URT.UserRoleTenant_UserRoleId = UR.UserRole_ID and UR.UserRole_Status = 1 ");
            queryString.Append(" AND UR.UserRole_RoleID in (" + GetInParameterNames("@roleIdItem", roleIds) + ") and UR.UserRole_UserID=@userId ");

            Database dbUserType = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommandUserType = dbUserType.DbProviderFactory.CreateCommand();
            dbCommandUserType.CommandText = queryString.ToString();
            dbCommandUserType.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userId", userId, dbUserType, dbCommandUserType);
            DbHelper.AddNullableStringParameter("@assignedTenantId", roleAssignedTenantId, dbUserType, dbCommandUserType, false);
            AddInParameters("@roleIdItem", roleIds, dbUserType, dbCommandUserType);

            using (IDataReader dr = dbUserType.ExecuteReader(dbCommandUserType))
            {
                Dictionary<string, Dictionary<string, TenantDetails>> lRoleWiseTenants = new Dictionary<string, Dictionary<string, TenantDetails>>();

                while (dr.Read())
                {
                    string roleId = dr["UserRole_RoleID"].ToString();
                    TenantDetails td = GetTenantDetailsFromReader(dr);
                    // Rows with an empty role id or tenant code are skipped, and a tenant repeated
                    // under one role is kept once. The same tenant can still appear under several
                    // roles.
                    if (!string.IsNullOrEmpty(roleId) && (td != null) && !string.IsNullOrEmpty(td.TenantCode))
                    {
                        if (!lRoleWiseTenants.ContainsKey(roleId))
                            lRoleWiseTenants.Add(roleId, new Dictionary<string, TenantDetails>());
                        if (!lRoleWiseTenants[roleId].ContainsKey(td.TenantCode))
                            lRoleWiseTenants[roleId].Add(td.TenantCode, td);
                    }
                }
                return lRoleWiseTenants;
            }
        }

        public Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds)
        {
            return this.GetRoleWiseTenantsByUserRoles(userId, roleIds, null);
        }

        public void UpdateUserRoleTenants(string userId, string roleId, string[] stratifiedTenantIds, string roleAssigningTenantId)
        {
            //Problem: Tenant-Admin can be allowed to manage tenants which are being managed by the other users.
            //Solution:
            //Fetch all the allowed tenants for the role
            //Filter system stratified tenants on to tenants to delete (stratified tenants not in the incoming tenants list)
            //Delete the filtered stratified tenants
            //Insert the incoming tenants which are not present in the allowed stratified tenant list
            //REASON: tenant id will be available in more than one stratified tenant ids

            Dictionary<string, TenantDetails> existingTenants = GetTenantsByUserRole(userId, roleId, roleAssigningTenantId);

            //Remove allowed tenants from the list and delete system stratified tenant ids for the rest
            if (existingTenants != null && existingTenants.Count > 0)
            {
                // Example: existing tenants A and B with incoming B and C; only A is missing from
                // the incoming list, so only A's link is deleted. The existing set comes from
                // GetTenantsByUserRole, which returns active tenants only, so links to inactive
                // tenants are not in it.
                string[] stratifiedTenantIdsToDelete = existingTenants.Keys.ToList().Where(p => !stratifiedTenantIds.Contains(p)).ToArray();
                foreach (string stratifiedTenantIdToDelete in stratifiedTenantIdsToDelete)
                {
                    //Delete user's roles for the stratified tenant..to overwrite the delete tenants
                    DeleteUserRoleTenants(userId, new string[] { roleId }, stratifiedTenantIdToDelete, roleAssigningTenantId);
                }
            }

            //Insert the incoming stratified tenant ids
            string[] validatedTenantIds = GetValidatedTenantIdsByUserRoleId(userId, roleId, stratifiedTenantIds, roleAssigningTenantId);

            // Continuing the example, GetValidatedTenantIdsByUserRoleId drops B because its link
            // is already active, so only C is inserted.
            foreach (string stratifiedTenantId in validatedTenantIds)
            {
                InsertUserRoleTenant(userId, roleId, stratifiedTenantId, roleAssigningTenantId);
            }
        }

        public void UpdateUserRoleTenants(string userId, string roleId, string[] tenantIds)
        {
            UpdateUserRoleTenants(userId, roleId, tenantIds, null);
        }

        /// <summary>
        /// Forwards with a null assigning tenant, so the delete ignores which tenant assigned the
        /// link.
        /// </summary>
        public void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId)
        {
            DeleteUserRoleTenants(userId, roleIds, tenantId, null);
        }

        public void DeleteUserRoleTenants(string userId, string[] roleIds, string stratifiedTenantId, string roleAssignedTenantId)
        {
            StringBuilder query = new StringBuilder();
            query.Append(" DELETE FROM UserRoleTenant ");
            query.Append(" WHERE UserRoleTenant_UserRoleId in (SELECT UserRoles.UserRole_ID FROM UserRoles WHERE UserRole_UserID=@userId ");
            query.Append(" AND UserRole_Status = @status AND UserRole_RoleID IN (" + GetInParameterNames("@roleIdItem", roleIds) + ")) ");
            query.Append(" AND UserRoleTenant_StratifiedTenantId =@stratifiedTenantId AND UserRoleTenant_Status=@status ");
            query.Append(string.IsNullOrEmpty(roleAssignedTenantId) ? string.Empty : " AND UserRoleTenant_RoleAssigningTenantId=@assignedTenantId");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbParameter paramUserId = db.DbProviderFactory.CreateParameter();
            paramUserId.ParameterName = "@userId";
            paramUserId.Value = userId;
            dbCommand.Parameters.Add(paramUserId);

            DbParameter paramTenantId = db.DbProviderFactory.CreateParameter();
            paramTenantId.ParameterName = "@stratifiedTenantId";
            paramTenantId.Value = stratifiedTenantId;
            dbCommand.Parameters.Add(paramTenantId);

            DbParameter paramStatus = db.DbProviderFactory.CreateParameter();
            paramStatus.ParameterName = "@status";
            paramStatus.Value = true;
            dbCommand.Parameters.Add(paramStatus);

            if (!string.IsNullOrEmpty(roleAssignedTenantId))
            {
                DbParameter paramRoleAssigningTenant = db.DbProviderFactory.CreateParameter();
                paramRoleAssigningTenant.ParameterName = "@assignedTenantId";
                paramRoleAssigningTenant.Value = roleAssignedTenantId;
                dbCommand.Parameters.Add(paramRoleAssigningTenant);
            }
            // The role ids are bound last; order does not matter, because every placeholder is
            // named.
            AddInParameters("@roleIdItem", roleIds, db, dbCommand);
            db.ExecuteNonQuery(dbCommand);

        }

        public void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds)
        {
            DeleteUserRoleTenants(userId, roleId, tenantIds, null);
        }
        public void DeleteUserRoleTenants(string userId, string roleId, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("roleId", roleId);

            StringBuilder query = new StringBuilder();

            query.Append("Declare @userRoleId uniqueIdentifier; ");
            query.Append("Select @userRoleId = UserRole_ID from UserRoles where UserRole_RoleID=@roleId and UserRole_UserID=@userId and UserRole_Status = 1; ");
            query.Append("Delete from UserRoleTenant where UserRoleTenant_UserRoleId=@userRoleId and UserRoleTenant_RoleAssigningTenantId = @assignedTenantId AND UserRoleTenant_Status = 1");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter paramUserId = db.DbProviderFactory.CreateParameter();
            paramUserId.ParameterName = "@userId";
            paramUserId.Value = userId;
            dbCommand.Parameters.Add(paramUserId);

            DbParameter paramRoleId = db.DbProviderFactory.CreateParameter();
            paramRoleId.ParameterName = "@roleId";
            paramRoleId.Value = roleId;
            dbCommand.Parameters.Add(paramRoleId);

            DbParameter paramRoleAssigningTenant = db.DbProviderFactory.CreateParameter();
            paramRoleAssigningTenant.ParameterName = "@assignedTenantId";
            paramRoleAssigningTenant.Value = roleAssignedTenantId;
            dbCommand.Parameters.Add(paramRoleAssigningTenant);

            db.ExecuteNonQuery(dbCommand);
        }
        public void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds, string roleAssignedTenantId)
        {
            Guard.NullOrEmpty("roleId", roleId);
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);
            Guard.NullOrEmpty("userId", roleId);

            String tenantIdString = GetInParameterNames("@tenantIdItem", tenantIds);

            StringBuilder query = new StringBuilder();
            query.Append("Declare @userRoleId uniqueIdentifier;");
            query.Append(" Select @userRoleId = UserRole_ID from UserRoles where UserRole_RoleID=@roleId and UserRole_UserID=@userId and UserRole_Status = 1;");
            query.Append("Delete from UserRoleTenant where UserRoleTenant_UserRoleId=@userRoleId and UserRoleTenant_StratifiedTenantId in (" + tenantIdString + ")");
            query.Append(string.IsNullOrEmpty(roleAssignedTenantId) ? string.Empty : " AND UserRoleTenant_RoleAssigningTenantId=@assignedTenantId ");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter paramUserId = db.DbProviderFactory.CreateParameter();
            paramUserId.ParameterName = "@userId";
            paramUserId.Value = userId;
            dbCommand.Parameters.Add(paramUserId);

            DbParameter paramRoleId = db.DbProviderFactory.CreateParameter();
            paramRoleId.ParameterName = "@roleId";
            paramRoleId.Value = roleId;
            dbCommand.Parameters.Add(paramRoleId);
            if (!string.IsNullOrEmpty(roleAssignedTenantId))
            {
                DbParameter paramRoleAssigningTenant = db.DbProviderFactory.CreateParameter();
                paramRoleAssigningTenant.ParameterName = "@assignedTenantId";
                paramRoleAssigningTenant.Value = roleAssignedTenantId;
                dbCommand.Parameters.Add(paramRoleAssigningTenant);
            }
            AddInParameters("@tenantIdItem", tenantIds, db, dbCommand);
            db.ExecuteNonQuery(dbCommand);
        }
        #region Common Method

        /// <summary>
        /// Every query in this class uses this one connection string name, except the second batch
        /// of PermanentDeleteTenantDetailsChild.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        private static string GetInParameterNames(string prefix, string[] values)
        {
            if (values == null || values.Length == 0)
            {
                return "''";
            }
            string[] names = new string[values.Length];
            for (int index = 0; index < values.Length; index++)
            {
                names[index] = prefix + index.ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Adds one parameter per value, using the same prefix-plus-index names as
        /// GetInParameterNames, so both must be called with the same prefix and array. A null or
        /// empty array adds nothing, which matches the literal placeholder returned in that case.
        /// </summary>
        private static void AddInParameters(string prefix, string[] values, Database db, DbCommand cmd)
        {
            if (values == null)
            {
                return;
            }
            for (int index = 0; index < values.Length; index++)
            {
                DbHelper.AddParameter(prefix + index.ToString(CultureInfo.InvariantCulture), values[index], db, cmd);
            }
        }

        /// <summary>
        /// Same naming scheme, for Query objects such as FetchQuery.
        /// </summary>
        private static void AddInParameters(string prefix, string[] values, Query query)
        {
            if (values == null)
            {
                return;
            }
            for (int index = 0; index < values.Length; index++)
            {
                query.AddParameter(prefix + index.ToString(CultureInfo.InvariantCulture), values[index]);
            }
        }

        /// <summary>
        /// Maps one row to a TenantDetails by column name, so the query must return every
        /// TenantDetails column, as SELECT * and TD.* do here. Tenant_Code fills both TenantCode
        /// and Identifier. Nullable text columns go through DbHelper.ToNullableString. Name,
        /// approval status, created-by and parent id use ToString, which turns a DBNull into an
        /// empty string.
        /// </summary>
        private static TenantDetails GetTenantDetailsFromReader(IDataReader dataReader)
        {
            TenantDetails td = new TenantDetails() { TenantCode = dataReader["Tenant_Code"].ToString(), TenantCodeString = dataReader["Tenant_CodeString"].ToString(), };
            td.Identifier = dataReader["Tenant_Code"].ToString();
            td.TenantName = dataReader["Tenant_Name"].ToString();
            td.Website = DbHelper.ToNullableString(dataReader, "Tenant_Website");
            td.Description = DbHelper.ToNullableString(dataReader, "Tenant_Description");
            td.AddressID = DbHelper.ToNullableString(dataReader, "Tenant_AddressID");
            td.BillingAddressId = DbHelper.ToNullableString(dataReader, "Tenant_BillingAddressID");
            td.BillingContactId = DbHelper.ToNullableString(dataReader, "Tenant_BillingContactID");
            td.BillingType = DbHelper.ToNullableString(dataReader, "Tenant_BillingType");
            td.ApprovalStatus = dataReader["Tenant_ApprovalStatus"].ToString();
            td.ContactId = DbHelper.ToNullableString(dataReader, "Tenant_ContactID");
            td.CreatedBy = dataReader["Tenant_CreatedBy"].ToString();
            td.CreatedOn = DbHelper.ToDateTime(dataReader, "Tenant_CreatedOn");
            td.UpdatedBy = DbHelper.ToNullableString(dataReader, "Tenant_UpdatedBy");
            td.UpdatedOn = DbHelper.ToDateTime(dataReader, "Tenant_UpdatedOn");
            td.PaymentType = DbHelper.ToNullableString(dataReader, "Tenant_PaymentTypeCode");
            td.URL = DbHelper.ToNullableString(dataReader, "Tenant_URL");
            td.BillOther = DbHelper.ToBool(dataReader, "Tenant_BillOther");
            td.IsProductAdmin = DbHelper.ToBool(dataReader, "Tenant_IsProductAdmin");
            td.Status = DbHelper.ToBool(dataReader, "Tenant_Status");
            td.ParentTenantId = dataReader["Tenant_ParentTenantId"].ToString();
            td.CompanySize = DbHelper.ToNullableString(dataReader, "Tenant_Size");
            td.EnableAutoDebit = DbHelper.ToBool(dataReader, "Tenant_EnableAutoDebit");
            td.IsSelfRegistered = DbHelper.ToBool(dataReader, "Tenant_IsSelfRegistered");
            td.DataPartitionId = DbHelper.ToNullableString(dataReader, "Tenant_DataPartitionId");
            return td;
        }
        /// <summary>
        /// Reduced mapper that reads only code, code string, name, URL and description, so it works
        /// with any query that returns those columns.
        /// </summary>
        private static TenantDetails GetTenantDetailsForShareUsersFromReader(IDataReader dataReader)
        {
            TenantDetails td = new TenantDetails() { TenantCode = dataReader["Tenant_Code"].ToString(), TenantCodeString = dataReader["Tenant_CodeString"].ToString(), };
            td.Identifier = dataReader["Tenant_Code"].ToString();
            td.TenantName = dataReader["Tenant_Name"].ToString();
            td.URL = DbHelper.ToNullableString(dataReader, "Tenant_URL");
            td.Description = DbHelper.ToNullableString(dataReader, "Tenant_Description");
            return td;
        }
        /// <summary>
        /// Inserts one active RoleTenant row and returns its new id from the OUTPUT clause, or null
        /// if no row comes back. GetGuid(0) requires that id column to be a uniqueidentifier.
        /// CreatedOn is today's date at midnight from the local clock, unlike UserRoleTenant rows,
        /// which take GETDATE() on the server.
        /// </summary>
        private static string InsertRoleTenant(string roleId, string tenantId)
        {
            StringBuilder query = new StringBuilder();

            query.Append("Insert into RoleTenant(RoleTenant_RoleId,RoleTenant_TenantCode,RoleTenant_CreatedBy,RoleTenant_CreatedOn,RoleTenant_Status ) OUTPUT Inserted.RoleTenant_Id");
            query.Append(" values (@roleId, @tenantId, @createdBy, @createdOn, @status);");

            Database dbUserType = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommandUserType = dbUserType.DbProviderFactory.CreateCommand();
            dbCommandUserType.CommandText = query.ToString();
            dbCommandUserType.CommandType = CommandType.Text;

            DbParameter paramRoleId = dbUserType.DbProviderFactory.CreateParameter();
            paramRoleId.ParameterName = "@roleId";
            paramRoleId.Value = roleId;
            dbCommandUserType.Parameters.Add(paramRoleId);

            DbParameter paramTenantId = dbUserType.DbProviderFactory.CreateParameter();
            paramTenantId.ParameterName = "@tenantId";
            paramTenantId.Value = tenantId;
            dbCommandUserType.Parameters.Add(paramTenantId);

            DbParameter paramCreatedBy = dbUserType.DbProviderFactory.CreateParameter();
            paramCreatedBy.ParameterName = "@createdBy";
            paramCreatedBy.Value = UserIdentity.UserId;
            dbCommandUserType.Parameters.Add(paramCreatedBy);

            DbParameter paramCreateOn = dbUserType.DbProviderFactory.CreateParameter();
            paramCreateOn.ParameterName = "@createdOn";
            paramCreateOn.Value = DateTime.Now.Date;
            dbCommandUserType.Parameters.Add(paramCreateOn);

            DbParameter paramstatus = dbUserType.DbProviderFactory.CreateParameter();
            paramstatus.ParameterName = "@status";
            paramstatus.Value = true;
            dbCommandUserType.Parameters.Add(paramstatus);

            using (IDataReader dataReader = dbUserType.ExecuteReader(dbCommandUserType))
            {
                if (dataReader.Read())
                {
                    Guid typeId = dataReader.GetGuid(0);
                    return typeId.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the given tenant ids minus those that already have an active RoleTenant row for
        /// the role. Each returned row removes one occurrence, so an id repeated in the input can
        /// survive once. Example: input A, A with A already linked returns A.
        /// </summary>
        private static string[] GetValidatedTenantIdsByRoleId(string roleId, string[] tenantIds)
        {

            StringBuilder query = new StringBuilder();
            query.Append("select RoleTenant_TenantCode as TenantId from RoleTenant where ");
            query.Append(" RoleTenant_RoleId=@roleId and RoleTenant_Status =1 and RoleTenant_TenantCode in (" + GetInParameterNames("@tenantIdItem", tenantIds) + ")");

            Database dbUserType = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommandUserType = dbUserType.DbProviderFactory.CreateCommand();
            dbCommandUserType.CommandText = query.ToString();
            dbCommandUserType.CommandType = CommandType.Text;

            DbHelper.AddParameter("@roleId", roleId, dbUserType, dbCommandUserType);
            AddInParameters("@tenantIdItem", tenantIds, dbUserType, dbCommandUserType);

            // The working copy is a List, so ids can be removed while the reader runs.
            List<string> tenantIdList = tenantIds.ToList();
            using (IDataReader dataReader = dbUserType.ExecuteReader(dbCommandUserType))
            {
                while (dataReader.Read())
                {
                    if (tenantIdList.Contains(dataReader["TenantId"].ToString()))
                    {
                        tenantIdList.Remove(dataReader["TenantId"].ToString());
                    }
                }
            }
            return tenantIdList.ToArray();
        }

        #endregion Common Method

        /// <summary>
        /// Uses the tenant id as both the stratified tenant and the assigning tenant, so the link
        /// is recorded as assigned by the tenant it grants access to.
        /// </summary>
        public string InsertUserRoleTenantMapping(string userId, string roleId, string tenantId)
        {
            return this.InsertUserRoleTenantMapping(userId, roleId, tenantId, tenantId);
        }

        public string InsertUserRoleTenantMapping(string userId, string roleId, string stratifiedTenantId, string roleAssignedTenantId)
        {
            return InsertUserRoleTenant(userId, roleId, stratifiedTenantId, roleAssignedTenantId);
        }
        private static string InsertUserRoleTenant(string userId, string roleId, string stratifiedTenantId, string roleAssignedTenantId)
        {
            StringBuilder query = new StringBuilder();
            query.Append("Declare @userRoleId uniqueIdentifier;");
            query.Append("Select @userRoleId = UserRole_ID from UserRoles where UserRole_RoleID=@roleId and UserRole_UserID=@userId and UserRole_Status = 1;");
            query.Append("Insert into UserRoleTenant With (rowlock) (UserRoleTenant_UserRoleId,UserRoleTenant_StratifiedTenantId,UserRoleTenant_CreatedBy,UserRoleTenant_CreatedOn,UserRoleTenant_Status,UserRoleTenant_RoleAssigningTenantId ) OUTPUT Inserted.UserRoleTenant_Id");
            query.Append(" values (@userRoleId, @tenantId, @createdBy, GETDATE(), @status, @assigningTenantId);");

            Database dbUserType = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommandUserType = dbUserType.DbProviderFactory.CreateCommand();
            dbCommandUserType.CommandText = query.ToString();
            dbCommandUserType.CommandType = CommandType.Text;

            DbParameter paramUserId = dbUserType.DbProviderFactory.CreateParameter();
            paramUserId.ParameterName = "@userId";
            paramUserId.Value = userId;
            dbCommandUserType.Parameters.Add(paramUserId);

            DbParameter paramRoleId = dbUserType.DbProviderFactory.CreateParameter();
            paramRoleId.ParameterName = "@roleId";
            paramRoleId.Value = roleId;
            dbCommandUserType.Parameters.Add(paramRoleId);

            DbParameter paramTenantId = dbUserType.DbProviderFactory.CreateParameter();
            paramTenantId.ParameterName = "@tenantId";
            paramTenantId.Value = stratifiedTenantId;
            dbCommandUserType.Parameters.Add(paramTenantId);

            DbParameter paramCreatedBy = dbUserType.DbProviderFactory.CreateParameter();
            paramCreatedBy.ParameterName = "@createdBy";
            paramCreatedBy.Value = UserIdentity.UserId;
            dbCommandUserType.Parameters.Add(paramCreatedBy);

            DbParameter paramstatus = dbUserType.DbProviderFactory.CreateParameter();
            paramstatus.ParameterName = "@status";
            paramstatus.Value = true;
            dbCommandUserType.Parameters.Add(paramstatus);

            DbParameter paramRoleAssigningTenantId = dbUserType.DbProviderFactory.CreateParameter();
            paramRoleAssigningTenantId.ParameterName = "@assigningTenantId";
            if (string.IsNullOrEmpty(roleAssignedTenantId))
            {
                paramRoleAssigningTenantId.Value = DBNull.Value;
            }
            else
            {
                paramRoleAssigningTenantId.Value = roleAssignedTenantId;
            }
            dbCommandUserType.Parameters.Add(paramRoleAssigningTenantId);

            using (IDataReader dataReader = dbUserType.ExecuteReader(dbCommandUserType))
            {
                if (dataReader.Read())
                {
                    Guid typeId = dataReader.GetGuid(0);
                    return typeId.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the incoming stratified ids minus those already linked through an active
        /// UserRoleTenant row on the user's active assignment of the role. When
        /// roleAssigningTenantId is given, only links from that tenant count. As in
        /// GetValidatedTenantIdsByRoleId, each returned row removes one matching id from the list.
        /// </summary>
        private static string[] GetValidatedTenantIdsByUserRoleId(string userId, string roleId, string[] stratifiedTenantIds, string roleAssigningTenantId)
        {
            StringBuilder query = new StringBuilder();
            query.Append("select UserRoleTenant_StratifiedTenantId as TenantId from UserRoleTenant inner join UserRoles on UserRoleTenant_UserRoleId = UserRole_ID and UserRole_Status =1 where ");
            query.Append(" UserRole_RoleID=@roleId and UserRole_UserID=@userId and UserRoleTenant_Status =1 and UserRoleTenant_StratifiedTenantId in (" + GetInParameterNames("@tenantIdItem", stratifiedTenantIds) + ") ");
            query.Append(string.IsNullOrEmpty(roleAssigningTenantId) ? string.Empty : " AND UserRoleTenant_RoleAssigningTenantId=@assigningTenantId");

            Database dbUserType = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommandUserType = dbUserType.DbProviderFactory.CreateCommand();
            dbCommandUserType.CommandText = query.ToString();
            dbCommandUserType.CommandType = CommandType.Text;

            DbParameter paramUserId = dbUserType.DbProviderFactory.CreateParameter();
            paramUserId.ParameterName = "@userId";
            paramUserId.Value = userId;
            dbCommandUserType.Parameters.Add(paramUserId);

            DbParameter paramRoleId = dbUserType.DbProviderFactory.CreateParameter();
            paramRoleId.ParameterName = "@roleId";
            paramRoleId.Value = roleId;
            dbCommandUserType.Parameters.Add(paramRoleId);
            if (!String.IsNullOrEmpty(roleAssigningTenantId))
            {
                DbParameter paramRoleAssigningTenantId = dbUserType.DbProviderFactory.CreateParameter();
                paramRoleAssigningTenantId.ParameterName = "@assigningTenantId";
                paramRoleAssigningTenantId.Value = roleAssigningTenantId;
                dbCommandUserType.Parameters.Add(paramRoleAssigningTenantId);
            }
            AddInParameters("@tenantIdItem", stratifiedTenantIds, dbUserType, dbCommandUserType);

            List<string> stratifiedTenantIdList = stratifiedTenantIds.ToList();
            using (IDataReader dataReader = dbUserType.ExecuteReader(dbCommandUserType))
            {
                while (dataReader.Read())
                {
                    if (stratifiedTenantIdList.Contains(dataReader["TenantId"].ToString()))
                    {
                        stratifiedTenantIdList.Remove(dataReader["TenantId"].ToString());
                    }
                }
            }
            return stratifiedTenantIdList.ToArray();
        }

    }
}
