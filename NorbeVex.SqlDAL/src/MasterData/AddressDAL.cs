/*
 * Reads and writes rows of the Address table. Each operation follows the same path: it builds the
 * SQL text and its parameters into a query object, creates a DBAccess, raises privilege through
 * Context, runs the statement through a "WithOutTenantContext" call, and drops the elevation again
 * in a finally block. Reads go through GetAddressDetailsFromReader, so the select lists in DoFetch
 * and DoSearch must keep the column names that the mapper expects. Writes stamp the audit columns
 * with DateTime.Now and UserIdentity.UserId.
 */
namespace NorbeVex.SqlDAL.MasterData
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using NorbeVex.DAL;
    using NorbeVex.DAL.MasterData;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model.TenantManagement;

    /// <summary>
    /// TO manage Address Details
    /// </summary>
    public class AddressDAL : EntityDAL<Address>, IAddressDAL
    {

        /// <summary>
        /// Create Method should be defined in DAL for creating entity
        /// </summary>
        /// <param name="dataCreateRequest"></param>
        /// <returns></returns>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            // The request entity must be an Address; any other type makes this cast throw
            // InvalidCastException before any SQL is built.
            Address addressDetails = (Address)(dataCreateRequest.Entity);

            // A new GUID is made on every create, replacing any UniqueId the caller set; DoUpdate
            // never writes this column, so the value stays fixed once stored.
            addressDetails.UniqueId = Guid.NewGuid().ToString();

            StringBuilder sQuery = new StringBuilder();
            // The OUTPUT clause makes the insert return the new Address_ID as a result column, and
            // the insert call below reads it by that same column name.
            sQuery.Append("Insert into Address With (rowlock)(Address_Address1,Address_Address2,Address_City,Address_State,Address_CountryId,Address_PostalCode,Address_CreatedOn,Address_CreatedBy,Address_Status,Address_UniqueId) OUTPUT Inserted.Address_ID values(@address1,@address2,@city,@state,@countryId,@postalcode,@createdon,@createdby,@status,@uniqueId);");

            InsertQuery iQuery = new InsertQuery(GetConnectionStringName());
            iQuery.QueryWithCondition = sQuery;

            DbParameter dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@address1";
            // A null or empty Address1 is stored as SQL NULL; the reader mapper turns NULL back
            // into an empty string, so an empty value round-trips unchanged.
            if (!string.IsNullOrEmpty(addressDetails.Address1))
            {
                dbParam.Value = addressDetails.Address1;
            }
            else
            {
                dbParam.Value = DBNull.Value;
            }
            iQuery.AddParameter(dbParam);

            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@address2";
            if (!string.IsNullOrEmpty(addressDetails.Address2))
            {
                dbParam.Value = addressDetails.Address2;
            }
            else
            {
                dbParam.Value = DBNull.Value;
            }
            iQuery.AddParameter(dbParam);

            // Unlike the optional address lines and postal code, City, State and CountryId are
            // bound as given, with no DBNull substitution.
            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@city";
            dbParam.Value = addressDetails.City;
            iQuery.AddParameter(dbParam);


            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@state";
            dbParam.Value = addressDetails.State;
            iQuery.AddParameter(dbParam);

            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@countryId";
            dbParam.Value = addressDetails.CountryId;
            iQuery.AddParameter(dbParam);

            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@postalcode";
            if (!string.IsNullOrEmpty(addressDetails.PostalCode))
            {
                dbParam.Value = addressDetails.PostalCode;
            }
            else
            {
                dbParam.Value = DBNull.Value;
            }
            iQuery.AddParameter(dbParam);

            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@createdon";
            // The creation time is the server's local clock, not UTC; DoUpdate stamps UpdatedOn
            // the same way.
            dbParam.Value = DateTime.Now;
            iQuery.AddParameter(dbParam);

            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@createdby";
            // The audit user comes from UserIdentity, not from the entity, so any CreatedBy set on
            // the request is ignored.
            dbParam.Value = UserIdentity.UserId;
            iQuery.AddParameter(dbParam);

            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@status";
            // A null Status becomes true, so a new address is active unless the caller sets it to
            // false.
            dbParam.Value = addressDetails.Status ?? true;
            iQuery.AddParameter(dbParam);

            dbParam = iQuery.CreateParameter();
            dbParam.ParameterName = "@uniqueId";
            dbParam.Value = addressDetails.UniqueId;
            iQuery.AddParameter(dbParam);

            // This DBAccess gets no tenant id, whereas DoFetch and DoSearch pass
            // OperationalTenantId.
            var dbAccess = new DBAccess(GetConnectionStringName());

            // The finally below clears the elevation even if the insert throws, as in DoFetch and
            // DoSearch.
            Context.ElevatePrivilege();
            try
            {
                // The key returned by the OUTPUT clause becomes the entity's Identifier, which is
                // also the method's result.
                addressDetails.Identifier = dbAccess.InsertAndReturnGUIDWithOutTenantContext(iQuery, "Address_ID");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

            return addressDetails.Identifier;
        }

        /// <summary>
        /// To Get the Address Details
        /// </summary>
        /// <param name="dataFetchRequest"></param>
        /// <returns></returns>
        protected override Address DoFetch(DataFetchRequest dataFetchRequest)
        {
            try
            {
                StringBuilder sQuery = new StringBuilder();
                sQuery.Append("select Address_ID,Address_Address1,Address_Address2,Address_City,Address_State,Address_CountryId,Address_PostalCode")
                    .Append(",Address_CreatedBy,Address_CreatedOn,Address_UpdatedBy,Address_UpdatedOn,Address_Status,Address_UniqueId from Address ");

                // The tenant id is handed to the query and DBAccess objects, but the read itself
                // runs through the call without tenant context.
                FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName(), dataFetchRequest.OperationalTenantId);
                fetchQuery.SelectCondition = sQuery;
                // The filter matches the primary key only, so at most one row is expected.
                fetchQuery.FilterCondition = new StringBuilder(" Address_ID = @addressId");
                fetchQuery.AddParameter("@addressId", dataFetchRequest.Identifier);

                Context.ElevatePrivilege();

                Address addressDetails = null;
                var dbAccess = new DBAccess(GetConnectionStringName(), dataFetchRequest.OperationalTenantId);
                using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery))
                {
                    // Only the first row is read; when no row matches, the method returns null, so
                    // callers must handle a null address.
                    if (reader.Read())
                    {
                        addressDetails = GetAddressDetailsFromReader(reader);
                    }
                }

                return addressDetails;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// To Search the Addresses
        /// </summary>
        /// <param name="dataSearchRequest"></param>
        /// <returns></returns>
        protected override Dictionary<string, Address> DoSearch(DataSearchRequest dataSearchRequest)
        {
            try
            {
                StringBuilder sQuery = new StringBuilder();
                sQuery.Append("select Address_ID,Address_Address1,Address_Address2,Address_City,Address_State,Address_CountryId,Address_PostalCode")
                    .Append(",Address_CreatedBy,Address_CreatedOn,Address_UpdatedBy,Address_UpdatedOn,Address_Status,Address_UniqueId from Address ");

                FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName(), dataSearchRequest.OperationalTenantId);
                fetchQuery.SelectCondition = sQuery;

                // When Identifiers is null or empty, no filter condition is assigned here and the
                // query runs with whatever filter FetchQuery holds by default.
                if (dataSearchRequest.Identifiers != null && dataSearchRequest.Identifiers.Count() > 0)
                {
                    // Reusing sQuery is harmless, because the select text builder has already been
                    // handed to SelectCondition and only the local reference changes.
                    sQuery = new StringBuilder();
                    List<string> parameterNames = new List<string>();
                    int index = 0;
                    foreach (string identifier in dataSearchRequest.Identifiers)
                    {
                        // Each id gets its own numbered parameter; for three ids the filter
                        // becomes " Address_ID in ( @addressId0,@addressId1,@addressId2)", so no
                        // id text is put into the SQL itself.
                        string parameterName = "@addressId" + index++;
                        parameterNames.Add(parameterName);
                        fetchQuery.AddParameter(parameterName, identifier);
                    }
                    sQuery.Append(" Address_ID in ( " + string.Join(",", parameterNames) + ")");
                    fetchQuery.FilterCondition = sQuery;
                }

                Context.ElevatePrivilege();

                var dbAccess = new DBAccess(GetConnectionStringName(), dataSearchRequest.OperationalTenantId);

                Dictionary<string, Address> locDict = new Dictionary<string, Address>();

                using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery))
                {
                    while (reader.Read())
                    {
                        Address addressDetails = GetAddressDetailsFromReader(reader);
                        // Results are keyed by the Address_ID text; Dictionary.Add throws
                        // ArgumentException if two rows ever map to the same Identifier.
                        locDict.Add(addressDetails.Identifier, addressDetails);
                    }
                }

                return locDict;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// To Update the Address
        /// </summary>
        /// <param name="dataUpdateRequest"></param>
        /// <returns></returns>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            // The row to change is picked by dataUpdateRequest.Identifier, not by any id on the
            // entity.
            Address addressDetails = (Address)(dataUpdateRequest.Entity);

            StringBuilder sQuery = new StringBuilder();
            // The update leaves CreatedOn, CreatedBy and UniqueId untouched, and it overwrites
            // every other field, so the caller must send the full address.
            sQuery.Append("update Address set Address_Address1=@address1,Address_Address2=@address2,Address_City=@city,Address_State=@state,Address_CountryId=@countryId,Address_PostalCode=@postalcode,Address_UpdatedOn=@updatedOn,Address_UpdatedBy=@updatedBy, Address_Status=@status ");

            UpdateQuery uQuery = new UpdateQuery(GetConnectionStringName());
            uQuery.Query = sQuery;
            uQuery.Condition = new StringBuilder(" Address_ID=@id ");

            DbParameter dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@id";
            dbParam.Value = dataUpdateRequest.Identifier;
            uQuery.AddParameter(dbParam);

            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@address1";

            // As in DoCreate, a null or empty value is written as SQL NULL, so clearing a field in
            // the entity clears the column.
            if (!string.IsNullOrEmpty(addressDetails.Address1))
            {
                dbParam.Value = addressDetails.Address1;
            }
            else
            {
                dbParam.Value = DBNull.Value;                
            }
            uQuery.AddParameter(dbParam);

            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@address2";

            if (!string.IsNullOrEmpty(addressDetails.Address2))
            {
                dbParam.Value = addressDetails.Address2;
            }
            else
            {
                dbParam.Value = DBNull.Value;
            }
            uQuery.AddParameter(dbParam);

            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@city";
            dbParam.Value = addressDetails.City;
            uQuery.AddParameter(dbParam);


            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@state";
            dbParam.Value = addressDetails.State;
            uQuery.AddParameter(dbParam);


            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@countryId";
            dbParam.Value = addressDetails.CountryId;
            uQuery.AddParameter(dbParam);


            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@postalcode";
            if (!string.IsNullOrEmpty(addressDetails.PostalCode))
            {
                dbParam.Value = addressDetails.PostalCode;
            }
            else
            {
                dbParam.Value = DBNull.Value;
            }
                       
            uQuery.AddParameter(dbParam);

            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@updatedOn";
            dbParam.Value = DateTime.Now;
            uQuery.AddParameter(dbParam);

            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@updatedBy";
            dbParam.Value = UserIdentity.UserId;
            uQuery.AddParameter(dbParam);

            dbParam = uQuery.CreateParameter();
            dbParam.ParameterName = "@status";
            // A null Status becomes true, so an update that leaves Status unset reactivates a
            // soft-deleted address.
            dbParam.Value = addressDetails.Status ?? true; 
            uQuery.AddParameter(dbParam);

            var dbAccess = new DBAccess(GetConnectionStringName());

            Context.ElevatePrivilege();
            try
            {
                // Zero rows affected, such as an unknown id, is reported as ArgumentException; the
                // finally below still clears the elevation.
                if (dbAccess.ExecuteNonQueryWithOutTenantContext(uQuery) < 1)
                {
                    throw new ArgumentException("Address details is not updated successfully.");
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

        }

        /// <summary>
        /// To Delete the Address
        /// </summary>
        /// <param name="dataDeleteRequest"></param>
        /// <returns></returns>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            StringBuilder sQuery = new StringBuilder();
            // This removes the row for good, unlike DoSoftDelete, which keeps it and only clears
            // the status.
            sQuery.Append("Delete FROM Address ");

            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = sQuery;
            deleteQuery.Condition = new StringBuilder(" Address_Id=@addressId ");
            // An unknown id deletes nothing, and the check below turns that into an
            // ArgumentException.
            deleteQuery.AddParameter("@addressId", dataDeleteRequest.Identifier);

            var dbAccess = new DBAccess(GetConnectionStringName());

            Context.ElevatePrivilege();
            try
            {
                if (dbAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery) < 1)
                {
                    throw new ArgumentException("Address details is not deleted successfully.");
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }


        /// <summary>
        /// To Soft Delete the Address
        /// </summary>
        /// <param name="dataDeleteRequest"></param>
        /// <returns></returns>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            StringBuilder sQuery = new StringBuilder();
            // The soft delete runs an UPDATE through a DeleteQuery object with the same id
            // condition. The row remains in the table with Address_Status 0, and the select text
            // in DoFetch has no status filter of its own.
            sQuery.Append("Update Address set Address_Status=0 ");

            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = sQuery;
            deleteQuery.Condition = new StringBuilder("  Address_Id=@addressId ");
            deleteQuery.AddParameter("@addressId", dataDeleteRequest.Identifier);

            var dbAccess = new DBAccess(GetConnectionStringName());

            Context.ElevatePrivilege();
            try
            {
                // As in the hard delete, a missing id throws; the finally still clears the elevation.
                if (dbAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery) < 1)
                {
                    throw new ArgumentException("Address details is not deactivated successfully.");
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }




        /// <summary>
        /// The same connection string name is hard-coded in CountryDAL and LanguageDAL, so all
        /// three read and write one database.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// This mapper is shared by DoFetch and DoSearch and reads columns by name, so renaming a
        /// column in either select list breaks it at run time.
        /// </summary>
        private static Address GetAddressDetailsFromReader(IDataReader dataReader)
        {
            Address addressDetails = new Address();
            // Identifier and AddressId both hold the Address_ID text; DoSearch keys its dictionary
            // on Identifier.
            addressDetails.Identifier = dataReader["Address_ID"].ToString();
            addressDetails.AddressId = dataReader["Address_ID"].ToString();
            // A NULL column gives DBNull, whose ToString() is an empty string, so missing text
            // fields come back as "" rather than null.
            addressDetails.Address1 = dataReader["Address_Address1"].ToString();
            addressDetails.Address2 = dataReader["Address_Address2"].ToString();
            addressDetails.City = dataReader["Address_City"].ToString();
            addressDetails.State = dataReader["Address_State"].ToString();
            addressDetails.CountryId = dataReader["Address_CountryId"].ToString();
            addressDetails.PostalCode = dataReader["Address_PostalCode"].ToString();
            addressDetails.CreatedBy = dataReader["Address_CreatedBy"].ToString();
            addressDetails.CreatedOn = DbHelper.ToDateTime(dataReader, "Address_CreatedOn");
            addressDetails.UpdatedBy = dataReader["Address_UpdatedBy"].ToString();
            addressDetails.UpdatedOn = DbHelper.ToDateTime(dataReader, "Address_UpdatedOn");
            addressDetails.Status = DbHelper.ToBool(dataReader, "Address_Status");
            addressDetails.UniqueId = dataReader["Address_UniqueId"].ToString();

            return addressDetails;
        }
    }
}
