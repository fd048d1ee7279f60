/*
 * Creates, reads, updates, deletes and soft-deletes rows of a Contact table through parameterized
 * SQL held in InsertQuery, FetchQuery, UpdateQuery and DeleteQuery objects. Each of these is
 * executed by a new DBAccess on the same connection string name. Every database call sits between
 * Context.ElevatePrivilege and a ClearPrivilegeElevation in a finally block, and runs through the
 * WithoutTenantContext variants of DBAccess. Fetch and search share GetContactDetailsFromReader to
 * turn a row into ContactDetails. Create and update both write NULL for an empty fax and status 1
 * when Status is unset, while soft delete sets status 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Transactions;
using NorbeVex.DAL;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.DAL.ViewManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Library;

namespace NorbeVex.SqlDAL.TenantManagement
{
    /// <summary>
    /// Supplies the Do* overrides of EntityDAL&lt;ContactDetails&gt; for contact rows; the class
    /// keeps no fields, so each call builds its own query, parameters and DBAccess.
    /// </summary>
    public class ContactDetailsDAL : EntityDAL<ContactDetails>,IContactDetailsDAL
    {
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            ContactDetails details = dataCreateRequest.Entity as ContactDetails;

            StringBuilder columns = new StringBuilder();
            columns.Append(" (contact_firstname,contact_lastname,contact_Email,contact_phone,contact_fax,contact_createdon,contact_createdby,contact_status) OUTPUT Inserted.contact_id ");

            InsertQuery query = new InsertQuery(GetConnectionStringName());
            query.Columns = columns;
            // The eight placeholders must stay in the same order as the eight columns listed
            // above, since VALUES pairs them by position.
            query.Values = new StringBuilder(" (@firstname,@lastname,@email,@phone,@fax,@createdon,@createdBy,@status) ");
            query.PrimaryTableName = "Contact";

            DbParameter param = query.CreateParameter();
            param.ParameterName = "@firstname";
            param.Value = details.FirstName;
            query.AddParameter(param);

            param = query.CreateParameter();
            param.ParameterName = "@lastname";
            param.Value = details.LastName;
            query.AddParameter(param);

            param = query.CreateParameter();
            param.ParameterName = "@email";
            param.Value = details.Email;
            query.AddParameter(param);

            param = query.CreateParameter();
            param.ParameterName = "@phone";
            param.Value = details.Phone;
            query.AddParameter(param);

            param = query.CreateParameter();
            param.ParameterName = "@fax";
            // A null or empty fax is stored as NULL rather than an empty string; reading it back
            // through GetContactDetailsFromReader yields "" again.
            if (!string.IsNullOrEmpty(details.Fax))
                param.Value = details.Fax;
            else
                param.Value = DBNull.Value;
            query.AddParameter(param);

            param = query.CreateParameter();
            param.ParameterName = "@createdon";
            // DateTime.Now is the local clock of the process, not UTC.
            param.Value = DateTime.Now;
            query.AddParameter(param);

            param = query.CreateParameter();
            param.ParameterName = "@createdBy";
            param.Value = UserIdentity.UserId;
            query.AddParameter(param);

            param = query.CreateParameter();
            param.ParameterName = "@status";
            // An unset Status is written as 1, the opposite of the 0 that DoSoftDelete sets.
            if (details.Status.HasValue)
            {
                param.Value = details.Status;
            }
            else
            {
                param.Value = 1;
            }
            query.AddParameter(param);

            DBAccess dBAccess = new DBAccess(GetConnectionStringName());
            // The finally block clears the elevation even when the insert throws, so the elevated
            // state on Context does not carry over into later calls.
            Context.ElevatePrivilege();
            try
            {
                // Only Identifier receives the new key here; the same value is the method's
                // return.
                details.Identifier = dBAccess.InsertAndReturnGUIDWithOutTenantContext(query, "contact_id");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

            return details.Identifier;
        }

        protected override ContactDetails DoFetch(DataFetchRequest dataFetchRequest)
        {
            StringBuilder selectClause = new StringBuilder();
            selectClause.Append("select * from Contact ");
            FetchQuery query = new FetchQuery(GetConnectionStringName());
            query.SelectCondition = selectClause;
            selectClause = new StringBuilder();
            // The filter is given without a WHERE keyword and kept apart from SelectCondition, so
            // FetchQuery is left to join the two.
            selectClause.Append(" Contact_ID=@contactId ");
            query.FilterCondition = selectClause;
            DbParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@contactId";
            parameter.Value = dataFetchRequest.Identifier;
            query.AddParameter(parameter);

            DBAccess dAL = new DBAccess(GetConnectionStringName());
            // Only the execute call runs elevated; the reader is consumed after the elevation has
            // already been cleared.
            Context.ElevatePrivilege();
            IDataReader fetchReader;
            try
            {
                fetchReader = dAL.ExecuteReaderWithoutTenantContext(query);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

            // The using disposes the reader even if mapping throws. Only the first row is read,
            // and null is returned when no row matches.
            using (IDataReader dataReader = fetchReader)
            {
                ContactDetails details = null;
                if (dataReader.Read())
                    details = GetContactDetailsFromReader(dataReader);

                return details;
            }
        }

        protected override Dictionary<string, ContactDetails> DoSearch(DataSearchRequest dataSearchRequest)
        {
            StringBuilder selectClause = new StringBuilder();
            selectClause.Append("select * from Contact ");
            // Unlike DoFetch, the search query carries the request's DataScope and
            // EntityBasedDataScope.
            FetchQuery query = new FetchQuery(GetConnectionStringName(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope);
            query.SelectCondition = selectClause;
            selectClause = new StringBuilder();
            // With null or no identifiers no filter is added, so the query returns every Contact
            // row the data scope lets through.
            if ((dataSearchRequest.Identifiers != null) && (dataSearchRequest.Identifiers.Count<string>() > 0))
            {
                List<string> parameterNames = new List<string>();
                foreach (string identifier in dataSearchRequest.Identifiers)
                {
                    DbParameter idParameter = query.CreateParameter();
                    // Names are numbered by position; ids "a","b","c" give @contactId0,
                    // @contactId1 and @contactId2 and the clause " Contact_ID in (
                    // @contactId0,@contactId1,@contactId2)". A null id becomes DBNull, which IN
                    // never matches.
                    idParameter.ParameterName = "@contactId" + parameterNames.Count;
                    idParameter.Value = (object)identifier ?? DBNull.Value;
                    query.AddParameter(idParameter);
                    parameterNames.Add(idParameter.ParameterName);
                }
                selectClause.Append(" Contact_ID in ( " + string.Join(",", parameterNames) + ")");
            }
            // FilterCondition is set only when a clause was built, leaving it untouched for an
            // unfiltered search.
            if (selectClause.Length > 0)
            {
                query.FilterCondition = selectClause;
            }

            DBAccess dAL = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();

            IDataReader searchReader;
            try
            {
                searchReader = dAL.ExecuteReaderWithoutTenantContext(query);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

            using (IDataReader dataReader = searchReader)
            {
                Dictionary<string, ContactDetails> dictionary = new Dictionary<string, ContactDetails>();
                ContactDetails details = null;
                while (dataReader.Read())
                {
                    details = GetContactDetailsFromReader(dataReader);
                    // Dictionary.Add throws if two rows yield the same Contact_ID string; a
                    // duplicate requested id still returns its row once, since IN matches it once.
                    dictionary.Add(details.Identifier, details);
                }
                return dictionary;
            }
        }

        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            ContactDetails details = dataUpdateRequest.Entity as ContactDetails;

            StringBuilder builder = new StringBuilder();
            // CreatedBy and CreatedOn are not in the SET list, so an update keeps the original
            // creation stamp.
            builder.Append("UPDATE Contact SET Contact_FirstName = @firstname,Contact_LastName = @lastname,Contact_Email = @email,Contact_Phone =@phone,Contact_Fax = @fax,Contact_UpdatedBy =@updatedBy,Contact_UpdatedOn = @updatedOn,Contact_Status = @status ");
            UpdateQuery query = new UpdateQuery(GetConnectionStringName());
            query.Query = builder;
            query.Condition = new StringBuilder("  Contact_ID =@ContactId ");
            DbParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@ContactId";
            // The row is located by ContactId, not by Identifier, so ContactId must be filled on
            // the entity passed in.
            parameter.Value = details.ContactId;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@firstname";
            parameter.Value = details.FirstName;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@lastname";
            parameter.Value = details.LastName;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@email";
            parameter.Value = details.Email;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@phone";
            parameter.Value = details.Phone;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@fax";
            if (!string.IsNullOrEmpty(details.Fax))
                parameter.Value = details.Fax;
            else
                parameter.Value = DBNull.Value;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@updatedOn";
            parameter.Value = DateTime.Now;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@updatedBy";
            parameter.Value = UserIdentity.UserId;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@status";
            if (details.Status.HasValue)
            {
                parameter.Value = details.Status;
            }
            else
            {
                // An update that leaves Status unset writes 1, including on a row that
                // DoSoftDelete had set to 0.
                parameter.Value = 1;
            }
            query.AddParameter(parameter);

            DBAccess dAL = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();

            try
            {
                dAL.ExecuteNonQueryWithOutTenantContext(query);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            StringBuilder builder = new StringBuilder();
            // T-SQL accepts DELETE without FROM, so "Delete Contact" plus the condition removes
            // the matching row.
            builder.Append("Delete Contact ");

            DeleteQuery query = new DeleteQuery(GetConnectionStringName());
            query.Query = builder;
            query.Condition = new StringBuilder(" Contact_ID = @contactId ");
            
            DbParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@contactId";
            parameter.Value = dataDeleteRequest.Identifier;
            query.AddParameter(parameter);

            DBAccess dAL = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();

            try
            {
                dAL.ExecuteNonQueryWithOutTenantContext(query);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            StringBuilder builder = new StringBuilder();
            // The UPDATE text goes into a DeleteQuery, which only needs the same Query and
            // Condition shape. The row stays in place, and since neither DoFetch nor DoSearch
            // filters on status, it is still returned by both.
            builder.Append("Update Contact set Contact_Status = 0 ");

            DeleteQuery query = new DeleteQuery(GetConnectionStringName());
            query.Query = builder;
            query.Condition = new StringBuilder(" Contact_ID = @contactId ");

            DbParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@contactId";
            parameter.Value = dataDeleteRequest.Identifier;
            query.AddParameter(parameter);

            DBAccess dAL = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();

            try
            {
                dAL.ExecuteNonQueryWithOutTenantContext(query);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }
       
        /// <summary>
        /// Every query and DBAccess in the class uses this one connection string name.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        
        private static ContactDetails GetContactDetailsFromReader(IDataReader dataReader)
        {
            // ContactId and Identifier are both filled from Contact_ID, so the update key and the
            // dictionary key agree after a read.
            ContactDetails details = new ContactDetails() { ContactId = dataReader["Contact_ID"].ToString() };
            details.Identifier = dataReader["Contact_ID"].ToString();
            details.FirstName = dataReader["Contact_FirstName"].ToString();
            details.LastName = dataReader["Contact_LastName"].ToString();
            details.Email = dataReader["Contact_Email"].ToString();
            details.Phone = dataReader["Contact_Phone"].ToString();
            // DBNull.ToString returns an empty string, so NULL text columns such as fax or
            // UpdatedBy come back as "" and never as null.
            details.Fax = dataReader["Contact_Fax"].ToString();
            details.CreatedBy = dataReader["Contact_CreatedBy"].ToString();
            details.CreatedOn = dataReader.ToDateTime("Contact_CreatedOn");
            // Status is always given a value here, so an entity read from the database never
            // carries a null Status.
            details.Status = new bool?(dataReader.ToBool("Contact_Status"));
            details.UpdatedBy = dataReader["Contact_UpdatedBy"].ToString();
            details.UpdatedOn = dataReader.ToDateTime("Contact_UpdatedOn");
            return details;
        }
    }
}
