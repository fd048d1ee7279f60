/*
 * Persists a tenant as a composite of separate tenant-details, address, contact and tenant-type
 * records, handing each part to its own data access object resolved from DALImplementationFactory.
 * It also runs direct SQL for tenant activation rows and for per-package tenant counts. Create and
 * update write the address and contact first, so their generated ids can be stored on the tenant
 * details before those details are saved, then map tenant types by tenant code. Fetch and search
 * read the details first and follow the stored address and contact ids, with search batching those
 * lookups into one call per kind. Create, update and hard delete scope child records to the parent
 * tenant's code when one is set, otherwise to the current user's tenant, and hard delete runs
 * inside a transaction scope.
 */
#region Using Directives

using NorbeVex.DAL;
using NorbeVex.DAL.MasterData;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.TenantManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Transactions;

#endregion

namespace NorbeVex.SqlDAL.TenantManagement
{
    /// <summary>
    /// Data Access Layer for Tenant
    /// </summary>
    public class TenantDAL : EntityDAL<Tenant>, ITenantDAL
    {
        /// <summary>
        /// Single connection string name shared by every query built in this class, so activation
        /// and count queries all resolve against the same named connection.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Loads the collection of TenantTypes to the Tenant Object
        /// </summary>
        /// <param name="tenant"></param>
        private static void LoadTenantTypes(Tenant tenant)
        {
            // Types are looked up through the tenant-types data access object, with the search
            // condition's TenantId carrying the tenant code, so TenantDetails must already be
            // loaded.
            ITenantTypesDAL tenantTypesDAL = (ITenantTypesDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantTypesDAL));
            var tenantTypes = tenantTypesDAL.Search(new DataSearchRequest(new TenantTypeSearchCondition { TenantId = tenant.TenantDetails.TenantCode }));

            // A null search result becomes an empty list, so DoFetch always yields a non-null
            // Types collection; DoSearch instead leaves Types null for tenants without mappings.
            tenant.Types = tenantTypes == null ? new List<TenantType>() : tenantTypes.Values.ToList();
        }

        #region IDAL Implementation

        /// <summary>
        /// Returns number of Tenants based on the plancodes passed as input
        /// </summary>
        /// <param name="packageIds"></param>
        /// <returns>tenant counts by package and tenant status</returns>
        public Dictionary<string, Dictionary<int, int>> GetNumberOfTenants(string[] packageIds)
        {
            // The array goes through the guard before use; with no entries the loop below would
            // build an empty in () list.
            Guard.NullOrEmptyEnumerable("packageIds", packageIds);

            // Each package id gets its own numbered parameter so values are bound, not
            // concatenated; for {"A","B"} the names are @packageId0 and @packageId1.
            string[] parameterNames = new string[packageIds.Length];
            for (int index = 0; index < packageIds.Length; index++)
            {
                parameterNames[index] = "@packageId" + index.ToString(CultureInfo.InvariantCulture);
            }

            // The joined names fill the in clause, giving in (@packageId0,@packageId1) for two
            // ids.
            string newPackageids = string.Join(",", parameterNames);

            StringBuilder queryString = new StringBuilder();

            // The grouping returns one row per package and tenant status pair, each with the count
            // of licenses for that pair.
            queryString.Append(@"select TL.TenantLicense_LicensePackageId ,COUNT(TenantLicense_LicensePackageId) as TenantCount,TD.Tenant_Status from TenantLicense as TL inner join TenantDetails as TD on TD.Tenant_Code = TL.TenantLicense_TenantID where TL.TenantLicense_LicensePackageId in (" + newPackageids + @") group by TL.TenantLicense_LicensePackageId ,TD.Tenant_Status");


            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand command = db.DbProviderFactory.CreateCommand();
            command.CommandText = queryString.ToString();
            command.CommandType = CommandType.Text;

            // Parameters are added in the same order as the names built above; a null package id
            // is bound as an empty string.
            for (int index = 0; index < packageIds.Length; index++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = parameterNames[index];
                parameter.Value = packageIds[index] ?? string.Empty;
                command.Parameters.Add(parameter);
            }

            // Result maps package id to an inner map of status to count.
            Dictionary<string, Dictionary<int, int>> tenantCount = new Dictionary<string, Dictionary<int, int>>();

            using (IDataReader dataReader = db.ExecuteReader(command))
            {
                string planId = string.Empty;
                Dictionary<int, int> statusCounts = null;
                // Worked example: rows (A,5,1), (A,2,0), (B,3,1) give {A: {1:5, 0:2}, B: {1:3}};
                // the first row for a package creates its inner map and later rows add to it.
                while (dataReader.Read())
                {
                    int iTenantCount;
                    int iStatus = 0;
                    if (tenantCount != null && tenantCount.Keys.Contains(dataReader["TenantLicense_LicensePackageId"].ToString()))
                    {
                        iTenantCount = Convert.ToInt32(dataReader["TenantCount"], CultureInfo.InvariantCulture);
                        iStatus = Convert.ToInt16(dataReader["Tenant_Status"], CultureInfo.InvariantCulture);

                        // Add on the inner map throws if the same status arrives twice for one
                        // package; the group by keeps each status unique per package.
                        tenantCount[dataReader["TenantLicense_LicensePackageId"].ToString()].Add(iStatus, iTenantCount);

                    }
                    else
                    {
                        // First row seen for this package: a new inner map is created and
                        // registered under the package id.
                        statusCounts = new Dictionary<int, int>();
                        planId = dataReader["TenantLicense_LicensePackageId"].ToString();
                        iTenantCount = Convert.ToInt32(dataReader["TenantCount"], CultureInfo.InvariantCulture);
                        iStatus = Convert.ToInt16(dataReader["Tenant_Status"], CultureInfo.InvariantCulture);
                        
                        statusCounts.Add(iStatus, iTenantCount);
                        tenantCount.Add(planId, statusCounts);

                    }
                }

            }

            // Packages with no licensed tenants have no key at all, rather than an empty inner
            // map.
            return tenantCount;
        }

        /// <summary>
        /// Add Activation Keys
        /// </summary>
        /// <param name="activationDetails">TenantActivationDetails</param>
        /// <returns>Tenant Id</returns>
        public string AddActivationDetails(TenantActivationDetails activationDetails)
        {
            // Column and value lists line up by position; CreatedOn comes from the database's
            // getdate(), not from the argument.
            StringBuilder columns = new StringBuilder();
            columns.Append(" (TenantId, ActivationKey, ExpirationDate, CreatedOn, CreatedBy,  Status) ");

            StringBuilder values = new StringBuilder();
            values.Append(" (@tenantId, @activationKey, @expirationDate, getdate(), @createdBy,  @status) ");

            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName())
            {
                Columns = columns,
                Values = values,
                PrimaryTableName = "TenantActivationDetails"

            };

            insertQuery.AddParameter("@tenantId", activationDetails.TenantId);
            insertQuery.AddParameter("@activationKey", activationDetails.ActivationKey);
            insertQuery.AddParameter("@expirationDate", activationDetails.ExpirationDate);
            insertQuery.AddParameter("@createdBy", activationDetails.CreatedBy);
            insertQuery.AddParameter("@status", activationDetails.Status);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            dbAccess.ExecuteNonQuery(insertQuery);

            // The returned id is the one the caller supplied, not anything generated by the
            // insert.
            return activationDetails.TenantId;


        }

        /// <summary>
        /// Update Activation Keys
        /// </summary>
        /// <param name="activationDetails">TenantActivationDetails</param>
        public void UpdateActivationDetails(TenantActivationDetails activationDetails)
        {
            StringBuilder query = new StringBuilder();
            // CreatedOn is left untouched; UpdatedOn comes from the database clock and UpdatedBy
            // is bound from the argument's CreatedBy value.
            query.Append("UPDATE TenantActivationDetails SET ActivationKey = @activationKey,ExpirationDate = @expirationDate, UpdatedOn = getdate(), UpdatedBy =@updatedBy, Status=@status");

            // The condition matches on TenantId alone, so every activation row stored for that
            // tenant receives the same key, expiry and status.
            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName())
                                          {
                                              Query = query,
                                              Condition = new StringBuilder(" TenantId = @tenantId")

                                          };
            updateQuery.AddParameter("@tenantId", activationDetails.TenantId);
            updateQuery.AddParameter("@activationKey", activationDetails.ActivationKey);
            updateQuery.AddParameter("@expirationDate", activationDetails.ExpirationDate);
            updateQuery.AddParameter("@updatedBy", activationDetails.CreatedBy);
            updateQuery.AddParameter("@status", activationDetails.Status);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            dbAccess.ExecuteNonQuery(updateQuery);

        }

        /// <summary>
        /// Get Activation details based on the Tenant id
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public TenantActivationDetails GetActivationDetails(string tenantId)
        {
            // All columns are selected so the row mapper can read each named field, filtered to
            // the given tenant.
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = new StringBuilder("SELECT * FROM TenantActivationDetails ") };
            fetchQuery.FilterCondition = new StringBuilder(" TenantId = @tenantId");
            fetchQuery.AddParameter("@tenantId", tenantId);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            using (IDataReader dataReader = dbAccess.ExecuteReader(fetchQuery))
            {
                TenantActivationDetails activationDetails = null;
                // Only the first matching row is mapped; if no row exists the method returns null.
                if (dataReader.Read())
                {
                    activationDetails = GetTenantActivationDetailsFromReader(dataReader);
                }
                return activationDetails;
            }
        }

        /// <summary>
        /// Maps one reader row into TenantActivationDetails; string fields use ToString, so a
        /// database null becomes an empty string.
        /// </summary>
        private static TenantActivationDetails GetTenantActivationDetailsFromReader(IDataReader dataReader)
        {
            TenantActivationDetails activationDetails = new TenantActivationDetails();
            activationDetails.TenantId = dataReader["TenantId"].ToString();
            activationDetails.ActivationKey = dataReader["ActivationKey"].ToString();
            activationDetails.ExpirationDate = DbHelper.ToDateTime(dataReader, "ExpirationDate");
            activationDetails.CreatedBy = dataReader["CreatedBy"].ToString();
            activationDetails.CreatedOn = DbHelper.ToDateTime(dataReader, "CreatedOn");
            activationDetails.UpdatedBy = dataReader["UpdatedBy"].ToString();
            // A DBNull value's ToString is empty, so a row that was never updated keeps UpdatedOn
            // at its default instead of being converted.
            if (!String.IsNullOrEmpty(dataReader["UpdatedOn"].ToString()))
            {
                activationDetails.UpdatedOn = DbHelper.ToDateTime(dataReader, "UpdatedOn");
            }
            activationDetails.Status = DbHelper.ToBool(dataReader, "Status");
            return activationDetails;
        }

        #endregion

        #region Overrides of BaseDAL<Tenant>

        /// <summary>
        /// The entity must be a Tenant with TenantDetails set; the as-cast yields null for other
        /// types and the next member access would throw.
        /// </summary>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            Tenant tenant = dataCreateRequest.Entity as Tenant;

            // Child records are created under the parent tenant's code when present, otherwise
            // under the current user's tenant.
            string tenantId = UserIdentity.TenantID;
            if (tenant.TenantDetails.ParentTenant != null && !String.IsNullOrEmpty(tenant.TenantDetails.ParentTenant.TenantCode))
            {
                tenantId = tenant.TenantDetails.ParentTenant.TenantCode;
            }

            // Address and contact are created before the details so their new ids can be written
            // into TenantDetails, which is then saved carrying those references; the ids are also
            // copied back onto the child objects.
            if (tenant.Address != null)
            {
                IAddressDAL addressDAL = DALImplementationFactory.Resolve<IAddressDAL>();
                DataCreateRequest dataCreateAddressRequest = new DataCreateRequest(tenant.Address, tenantId);
                tenant.TenantDetails.AddressID = addressDAL.Create(dataCreateAddressRequest);
                tenant.Address.AddressId = tenant.TenantDetails.AddressID;
            }

            if (tenant.ContactDetail != null)
            {
                IContactDetailsDAL contactDetailsDAL = DALImplementationFactory.Resolve<IContactDetailsDAL>();
                DataCreateRequest dataCreateContactRequest = new DataCreateRequest(tenant.ContactDetail, tenantId);
                tenant.TenantDetails.ContactId = contactDetailsDAL.Create(dataCreateContactRequest);
                tenant.ContactDetail.ContactId = tenant.TenantDetails.ContactId;
            }

            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

            DataCreateRequest dataCreateTenantRequest = new DataCreateRequest(tenant.TenantDetails, tenantId);
            // The details data access object produces the tenant code, which becomes both the
            // entity identifier and the key for type mappings.
            tenant.Identifier = tenant.TenantDetails.TenantCode = tenantDetailsDAL.Create(dataCreateTenantRequest);

            // Type mappings are written only when types were supplied; a tenant created without
            // types gets no mapping rows.
            if (tenant.Types != null && tenant.Types.Count > 0)
            {
                ITenantTypesDAL tenantTypesDAL = (ITenantTypesDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantTypesDAL));
                string[] tenantTypeIds = tenant.Types.Select(tt => tt.ID).ToArray();

                tenantTypesDAL.MapTenantTypes(tenant.TenantDetails.TenantCode, tenantTypeIds);
            }

            return tenant.TenantDetails.TenantCode;
        }

        protected override Tenant DoFetch(DataFetchRequest dataFetchRequest)
        {
            Tenant tenant = new Tenant();

            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
            // The requested identifier is used as the tenant code for the details lookup.
            DataFetchRequest dataFetchTenantRequest = new DataFetchRequest(dataFetchRequest.Identifier, dataFetchRequest.OperationalTenantId);
            tenant.TenantDetails = tenantDetailsDAL.Fetch(dataFetchTenantRequest);

            // A missing details row, or one without a tenant code, is reported as null rather than
            // a partly filled Tenant.
            if (tenant.TenantDetails != null && !string.IsNullOrEmpty(tenant.TenantDetails.TenantCode))
            {
                tenant.Identifier = tenant.TenantDetails.TenantCode;

                if (!string.IsNullOrEmpty(tenant.TenantDetails.ContactId))
                {
                    IContactDetailsDAL contactDetailsDAL = DALImplementationFactory.Resolve<IContactDetailsDAL>();
                    DataFetchRequest dataFetchContactRequest = new DataFetchRequest(tenant.TenantDetails.ContactId, dataFetchRequest.OperationalTenantId);
                    tenant.ContactDetail = contactDetailsDAL.Fetch(dataFetchContactRequest);
                }

                // Address stays null unless the details record points at one.
                tenant.Address = null;

                if (!string.IsNullOrEmpty(tenant.TenantDetails.AddressID))
                {
                    IAddressDAL addressDAL = DALImplementationFactory.Resolve<IAddressDAL>();
                    DataFetchRequest dataFetchAddressRequest = new DataFetchRequest(tenant.TenantDetails.AddressID, dataFetchRequest.OperationalTenantId);
                    tenant.Address = addressDAL.Fetch(dataFetchAddressRequest);
                }

                // Types are loaded last because the lookup keys on TenantDetails.TenantCode.
                LoadTenantTypes(tenant);

                return tenant;
            }

            return null;
        }

        protected override Dictionary<string, Tenant> DoSearch(DataSearchRequest dataSearchRequest)
        {
            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

            // The caller's search request goes to the details data access object unchanged; its
            // result keys are tenant codes and drive the type lookup below.
            Dictionary<string, TenantDetails> tenantDetails = tenantDetailsDAL.Search(dataSearchRequest);

            if (tenantDetails != null && tenantDetails.Count > 0)
            {
                // Contact and address ids are collected across all results so each kind is fetched
                // in one batched search instead of one call per tenant; entries without an id are
                // skipped.
                string[] contactIds = tenantDetails.Values.Where(x => !string.IsNullOrEmpty(x.ContactId)).Select(x => x.ContactId).ToArray();
                string[] addressIds = tenantDetails.Values.Where(x => !string.IsNullOrEmpty(x.AddressID)).Select(x => x.AddressID).ToArray();
                Dictionary<string, ContactDetails> contactDetails = null;
                Dictionary<string, Address> addresses = null;

                if (contactIds.Length > 0)
                {
                    IContactDetailsDAL contactDetailsDAL = DALImplementationFactory.Resolve<IContactDetailsDAL>();
                    // The batched request carries over the caller's data scope, entity scope and
                    // operational tenant.
                    DataSearchRequest dataSearchContactRequest = new DataSearchRequest(contactIds.ToArray(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope, dataSearchRequest.OperationalTenantId);
                    contactDetails = contactDetailsDAL.Search(dataSearchContactRequest);
                }

                if (addressIds.Length > 0)
                {
                    IAddressDAL addressDAL = DALImplementationFactory.Resolve<IAddressDAL>();
                    DataSearchRequest dataSearchAddressRequest = new DataSearchRequest(addressIds.ToArray(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope, dataSearchRequest.OperationalTenantId);
                    addresses = addressDAL.Search(dataSearchAddressRequest);
                }

                ITenantTypesDAL tenantTypesDAL = DALImplementationFactory.Resolve<ITenantTypesDAL>();

                string[] tenantCodes = tenantDetails.Keys.ToArray();

                // Types for every returned tenant come back in one call, keyed by tenant code.
                Dictionary<string, List<TenantType>> tenantTypes = tenantTypesDAL.GetTenantTypes(tenantCodes);
                Dictionary<string, Tenant> tenants = new Dictionary<string, Tenant>();

                foreach (TenantDetails tenantDetail in tenantDetails.Values)
                {
                    Tenant entity = new Tenant
                                        {
                                            Identifier = tenantDetail.TenantCode,
                                            TenantDetails = tenantDetail,
                                            Address = null,
                                            ContactDetail = null
                                        };

                    // Linked records are joined back by id; a tenant whose contact or address was
                    // not returned keeps null for that part.
                    if (!string.IsNullOrEmpty(tenantDetail.ContactId) && contactDetails.ContainsKey(tenantDetail.ContactId))
                    {
                        entity.ContactDetail = contactDetails[tenantDetail.ContactId];
                    }

                    if (!string.IsNullOrEmpty(tenantDetail.AddressID) && addresses.ContainsKey(tenantDetail.AddressID))
                    {
                        entity.Address = addresses[tenantDetail.AddressID];
                    }

                    // Unlike DoFetch, a tenant without type mappings gets null Types rather than
                    // an empty list.
                    entity.Types = tenantTypes.ContainsKey(tenantDetail.TenantCode) ? tenantTypes[tenantDetail.TenantCode] : null;

                    // Keyed by tenant code; Add throws if two details share a code.
                    tenants.Add(entity.Identifier, entity);
                }

                return tenants;
            }

            // No matching details yields null, not an empty dictionary.
            return null;
        }

        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            Tenant tenant = dataUpdateRequest.Entity as Tenant;

            // Same parent-or-current tenant scoping as DoCreate, applied to every child create,
            // update and delete below.
            string tenantId = UserIdentity.TenantID;
            if (tenant.TenantDetails.ParentTenant != null && !String.IsNullOrEmpty(tenant.TenantDetails.ParentTenant.TenantCode))
            {
                tenantId = tenant.TenantDetails.ParentTenant.TenantCode;
            }

            IAddressDAL addressDAL = DALImplementationFactory.Resolve<IAddressDAL>();
            ITenantDetailsDAL tenantDetailsDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();
            IContactDetailsDAL contactDetailsDAL = DALImplementationFactory.Resolve<IContactDetailsDAL>();
            // Three address cases: a stored AddressID means update in place; no AddressID means
            // create, but only when Address1 has text, so a blank address adds nothing; a null
            // Address with a stored AddressID clears the link and deletes the row.
            if (tenant.Address != null)
            {
                if (!String.IsNullOrEmpty(tenant.TenantDetails.AddressID))
                {
                    // The update key comes from the Address object's own AddressId, not from
                    // TenantDetails.AddressID, so both must refer to the same record.
                    DataUpdateRequest dataUpdateAddressRequest = new DataUpdateRequest(tenant.Address.AddressId, tenant.Address, tenantId);
                    addressDAL.Update(dataUpdateAddressRequest);
                }
                else
                {
                    if (!string.IsNullOrEmpty(tenant.Address.Address1))
                    {
                        DataCreateRequest dataCreateAddressRequest = new DataCreateRequest(tenant.Address, tenantId);
                        tenant.Address.AddressId = tenant.TenantDetails.AddressID = addressDAL.Create(dataCreateAddressRequest);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(tenant.TenantDetails.AddressID) && tenant.Address == null)
            {
                string addressId = tenant.TenantDetails.AddressID;
                // The id is cleared on the details before they are saved further down, so the
                // tenant no longer refers to the deleted row.
                tenant.TenantDetails.AddressID = null;

                Address addressEntity = new Address { Identifier = addressId, AddressId = addressId };
                // The delete request gets a stub Address holding only the id, since tenant.Address
                // is null in this branch.
                DataDeleteRequest dataDeleteAddressRequest = new DataDeleteRequest(addressId, tenant.Address, tenantId) { Entity = addressEntity };
                addressDAL.Delete(dataDeleteAddressRequest);

                // Removing the main address also removes the billing address when one is recorded.
                if (!string.IsNullOrEmpty(tenant.TenantDetails.BillingAddressId))
                {
                    DataDeleteRequest dataDeleteBillingAddressRequest = new DataDeleteRequest(tenant.TenantDetails.BillingAddressId, tenant.Address, tenantId);
                    addressDAL.Delete(dataDeleteBillingAddressRequest);
                }
            }

            // Contact follows the same three cases as the address, except that a new contact is
            // created whenever ContactDetail is supplied, with no field check.
            if (tenant.ContactDetail != null)
            {
                if (!String.IsNullOrEmpty(tenant.TenantDetails.ContactId))
                {
                    DataUpdateRequest dataUpdateContactRequest = new DataUpdateRequest(tenant.ContactDetail.ContactId, tenant.ContactDetail, tenantId);
                    contactDetailsDAL.Update(dataUpdateContactRequest);
                }
                else
                {
                    DataCreateRequest dataCreateContactRequest = new DataCreateRequest(tenant.ContactDetail, tenantId);
                    tenant.TenantDetails.ContactId = contactDetailsDAL.Create(dataCreateContactRequest);
                }
            }
            else if (!string.IsNullOrEmpty(tenant.TenantDetails.ContactId) && tenant.ContactDetail == null)
            {
                string contactId = tenant.TenantDetails.ContactId;
                tenant.TenantDetails.ContactId = null;

                if (!string.IsNullOrEmpty(contactId))
                {
                    DataDeleteRequest dataDeleteContactRequest = new DataDeleteRequest(contactId, tenant.ContactDetail, tenantId);
                    contactDetailsDAL.Delete(dataDeleteContactRequest);
                }

                if (!string.IsNullOrEmpty(tenant.TenantDetails.BillingContactId))
                {
                    DataDeleteRequest dataDeleteBillingContactRequest = new DataDeleteRequest(tenant.TenantDetails.BillingContactId, tenant.ContactDetail, tenantId);
                    contactDetailsDAL.Delete(dataDeleteBillingContactRequest);
                }
            }

            // Details are saved after the child changes so any newly created or cleared address
            // and contact ids are persisted with them.
            DataUpdateRequest dataUpdateTenantRequest = new DataUpdateRequest(tenant.TenantDetails.TenantCode, tenant.TenantDetails, tenantId);
            tenantDetailsDAL.Update(dataUpdateTenantRequest);

            ITenantTypesDAL tenantTypesDAL = DALImplementationFactory.Resolve<ITenantTypesDAL>();

            // Supplied types are mapped by tenant code; a null or empty list removes all existing
            // mappings instead.
            if (tenant.Types != null && tenant.Types.Count > 0)
            {
                string[] tenantTypeIds = tenant.Types.Select(tt => tt.ID).ToArray();
                tenantTypesDAL.MapTenantTypes(tenant.TenantDetails.TenantCode, tenantTypeIds);
            }
            else
            {
                tenantTypesDAL.DeleteTenantTypes(tenant.TenantDetails.TenantCode);
            }
        }

        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            // The direct cast requires a Tenant with TenantDetails populated; its ids drive the
            // contact and address deletes, while the request identifier drives the settings lookup
            // and details delete.
            Tenant tenant = (Tenant)dataDeleteRequest.Entity;

            string tenantId = UserIdentity.TenantID;
            if (tenant.TenantDetails.ParentTenant != null && !String.IsNullOrEmpty(tenant.TenantDetails.ParentTenant.TenantCode))
            {
                tenantId = tenant.TenantDetails.ParentTenant.TenantCode;
            }

            // All deletes share one ambient transaction at read-committed isolation; if anything
            // throws before Complete, disposing the scope rolls back work done on enlisted
            // connections.
            TransactionOptions transactionOptions = new TransactionOptions()
            {
                IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
            };

            TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
            using (scope)
            {
                ITenantDetailsDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();


                
                // The tenant's settings may carry a UserConnectionString attribute; when it is
                // absent an empty string is passed on.
                TenantSetting tenantSetting = ((ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL))).GetTenantSettings(dataDeleteRequest.Identifier);
                string UserConnectionString = string.Empty;
                if (tenantSetting != null && tenantSetting.Setting != null)
                {
                    if (tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.ContainsKey("UserConnectionString"))
                    {
                        UserConnectionString = tenantSetting.Setting.Attributes["UserConnectionString"]; // We have configured the User connection string as Tenant Attribute.
                    }
                }

                // Child data of the tenant details goes first, then the details row itself, and
                // only afterwards the contact and address rows the details referred to.
                tenantDAL.PermanentDeleteTenantDetailsChild(dataDeleteRequest.Identifier, UserConnectionString);

                DataDeleteRequest dataDeleteTenantRequest = new DataDeleteRequest(dataDeleteRequest.Identifier, tenant.TenantDetails, tenantId);
                tenantDAL.Delete(dataDeleteTenantRequest);

                IContactDetailsDAL contactDetailsDal = DALImplementationFactory.Resolve<IContactDetailsDAL>();

                // Primary and billing contacts, then primary and billing addresses, are deleted
                // only when their ids are set.
                if (!string.IsNullOrEmpty(tenant.TenantDetails.ContactId))
                {
                    DataDeleteRequest dataDeleteContactRequest = new DataDeleteRequest(tenant.TenantDetails.ContactId, tenant.ContactDetail, tenantId);
                    contactDetailsDal.Delete(dataDeleteContactRequest);
                }

                if (!string.IsNullOrEmpty(tenant.TenantDetails.BillingContactId))
                {
                    DataDeleteRequest dataDeleteBillingContactRequest = new DataDeleteRequest(tenant.TenantDetails.BillingContactId, tenant.ContactDetail, tenantId);
                    contactDetailsDal.Delete(dataDeleteBillingContactRequest);
                }

                IAddressDAL addressDAL = DALImplementationFactory.Resolve<IAddressDAL>();

                if (!string.IsNullOrEmpty(tenant.TenantDetails.AddressID))
                {
                    DataDeleteRequest dataDeleteAddressRequest = new DataDeleteRequest(tenant.TenantDetails.AddressID, tenant.Address, tenantId);
                    addressDAL.Delete(dataDeleteAddressRequest);
                }

                if (!string.IsNullOrEmpty(tenant.TenantDetails.BillingAddressId))
                {
                    DataDeleteRequest dataDeleteBillingAddressRequest = new DataDeleteRequest(tenant.TenantDetails.BillingAddressId, tenant.Address, tenantId);
                    addressDAL.Delete(dataDeleteBillingAddressRequest);
                }

                // Without this call, disposing the scope aborts the transaction and every delete
                // above is undone.
                scope.Complete();
            }
        }

        /// <summary>
        /// Soft delete marks only the tenant details and their type mappings; contact, address and
        /// activation rows are left as they are, and no transaction scope wraps the two calls.
        /// </summary>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            ITenantDetailsDAL tenantDAL = DALImplementationFactory.Resolve<ITenantDetailsDAL>();

            // A fresh request with no entity is built, keeping the caller's operational tenant
            // rather than the parent-tenant scoping used by hard delete.
            DataDeleteRequest request = new DataDeleteRequest(dataDeleteRequest.Identifier, null, dataDeleteRequest.OperationalTenantId);

            tenantDAL.SoftDelete(request);

            ITenantTypesDAL tenantTypesDAL = DALImplementationFactory.Resolve<ITenantTypesDAL>();

            // Type mappings are soft deleted by the same identifier, which is treated as the
            // tenant code.
            tenantTypesDAL.SoftDeleteTenantTypes(request.Identifier);
        }

        #endregion
    }
}
