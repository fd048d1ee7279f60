/*
 * Declares the WCF contract for reading table metadata for a session and for generating the
 * migration script for chosen tables; TableService implements it.
 */
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.MultiTenancyEnablement.Models;

namespace NorbeVex.MultiTenancyEnablement.ServiceContracts
{
    [ServiceContract]
    public interface ITableService
    {
        [OperationContract]
        List<TableMetadata> GetTables(ConnectionStrings connBuilder, string sessionKey, List<string> tables);

        [OperationContract]
        IEnumerable<string> GetQuery(string sessionKey, List<string> tables, string tablePrefix);
    }
}
