using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Web;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.Configuration;
using NorbeVex.Model;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.PartitionManagement.ServiceContracts;

namespace NorbeVex.Services
{
    public static class PartitionedDbContext
    {
        //Executes Consolidated query for multiple db connection setup
        public static List<T> ExecuteConsolidatedPartitionQuery<T>(Func<string, SearchCondition, List<T>> queryFunction, SearchCondition condition, string operationPrivilege, string moduleName)
        {
            string[] privileges = new string[] { operationPrivilege };

            // Privileges are fetched per tenant for the current user and this single operation
            // privilege.
            var accessControlService = ServiceLocator.Resolve<IAccessControlService>();
            var tenantWisePrivilegeInfo = accessControlService.GetTenantAccessPrivileges(UserIdentity.UserId, privileges);

            var tenantWisePrivileges = new Dictionary<string, TenantDetails>();

            //Get operation specific privileges info from dictionary
            if (tenantWisePrivilegeInfo != null)
                tenantWisePrivileges = tenantWisePrivilegeInfo[operationPrivilege];

            //Validate tenant access privileges and get TenantDBConnection
            var dataPartitionService = ServiceLocator.Resolve<IDataPartitionService>();

            //Get distinct DB Connection from the transaction tenant list
            var connnectionStrings = new List<string>();
            // Every tenant the user holds the privilege for is listed, even those whose partitions
            // share a connection.
            var tenats = tenantWisePrivileges.Keys.ToList();

            foreach (var tenant in tenantWisePrivileges.Values)
            {
                var partitionId = tenant.DataPartitionId;
                // Tenants with no partition use the module's default connection; strings are
                // compared ignoring case so duplicates differ only in case are merged.
                var connstr = string.IsNullOrEmpty(partitionId) ? ConfigurationManager.ConnectionStrings[moduleName].ConnectionString : dataPartitionService.GetConnectionString(Guid.Parse(partitionId), moduleName);
                if (!connnectionStrings.Contains(connstr, StringComparer.OrdinalIgnoreCase))
                    connnectionStrings.Add(connstr);
            }
            // The tenant list travels to the query through the shared AdditionalProperties
            // context, not through the query function's arguments.
            var context = GlobalContext.Get("AdditionalProperties") as Dictionary<string, string>;

            if (context == null)
            {
                context = new Dictionary<string, string>();
                GlobalContext.Add("AdditionalProperties", context);
            }
            // Add throws if the key is already present, for example if a previous run threw before
            // removal.
            context.Add("TenantsToConsolidate", string.Join(",", tenats));
            var results = new List<T>();
            //Execute query in each DB list
            foreach (var conn in connnectionStrings)
                results.AddRange(queryFunction(conn, condition));
            // Removal only happens when every query succeeds; an exception leaves the key behind.
            context.Remove("TenantsToConsolidate");
            //Concat results and return it
            return results;
        }

        public static void SavePartitionedEntity<T>(Func<string, TenantTransactionalEntity, Guid> saveFunction, TenantTransactionalEntity entity, string operationPrivilege, string moduleName)
        {
            string[] privileges = new string[] { operationPrivilege };
            var accessControlService = ServiceLocator.Resolve<IAccessControlService>();
            var tenantWisePrivilegeInfo = accessControlService.GetTenantAccessPrivileges(UserIdentity.UserId, privileges);

            // A save needs an explicit privilege for the entity's tenant; missing information is
            // treated as an access failure.
            if (tenantWisePrivilegeInfo == null || tenantWisePrivilegeInfo.Count == 0)
                throw new AccessControlException("Invalid Tenant Operation");

            var tenantWisePrivileges = tenantWisePrivilegeInfo[operationPrivilege];

            if (!tenantWisePrivileges.ContainsKey(entity.TenantId.ToString()))
                throw new AccessControlException("Invalid Tenant Operation");

            var tenantInfo = tenantWisePrivileges[entity.TenantId.ToString()];

            //Validate tenant access privileges and get TenantDBConnection
            var defaultConnection = ConfigurationManager.ConnectionStrings[moduleName].ConnectionString;
            var tenantDbConnection = defaultConnection;

            var dataPartitionService = ServiceLocator.Resolve<IDataPartitionService>();

            //Get distinct DB Connection from the transaction tenant list
            if (!string.IsNullOrEmpty(tenantInfo.DataPartitionId))
            {
                // A null or empty partition id uses the default connection here.
                tenantDbConnection = dataPartitionService.GetConnectionString(Guid.Parse(tenantInfo.DataPartitionId), moduleName);
            }
            var guid = saveFunction.Invoke(tenantDbConnection, entity);
        }
    }
}
