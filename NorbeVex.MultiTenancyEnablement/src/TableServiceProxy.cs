/*
 * Static entry points that pass each call's arguments unchanged to the ITableService resolved from
 * the service locator at call time. With TableService behind it, GetTables must succeed for a
 * session key before GetQuery can use that key.
 */
using NorbeVex.Library;
using NorbeVex.MultiTenancyEnablement.Models;
using NorbeVex.MultiTenancyEnablement.ServiceContracts;
using System.Collections.Generic;

namespace NorbeVex.MultiTenancyEnablement
{
    public class TableServiceProxy
    {
        public static List<TableMetadata> GetTables(ConnectionStrings connBuilder, string sessionKey, List<string> listOfTables)
        {
            var instance = ServiceLocator.Resolve<ITableService>();
            return instance.GetTables(connBuilder, sessionKey, listOfTables);
        }

        public static IEnumerable<string> GetQuery(string sessionKey, List<string> listOfTables, string tablePrefix)
        {
            var instance = ServiceLocator.Resolve<ITableService>();
            return instance.GetQuery(sessionKey, listOfTables, tablePrefix);
        }
    }
}
