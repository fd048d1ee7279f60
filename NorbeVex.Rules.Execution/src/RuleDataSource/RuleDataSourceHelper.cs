/*
 * Wraps the factory lookups. GetKeyValues rejects a null or empty name through Guard, then copies
 * the provider's pairs into a LookupList, giving an empty list when no provider or no pairs exist.
 * GetValues passes straight through and can return null.
 */
using System.Collections.Generic;
using NorbeVex.Rules.Core.Facts;
using NorbeVex.Rules.Utils;
using NorbeVex.Library;

namespace NorbeVex.Rules.Execution.RuleDataSource
{
    public static class RuleDataSourceHelper
    {

        public static LookupList GetKeyValues(string sourceName)
        {
            Guard.NullOrEmpty("DataSource", sourceName);
            
            LookupList list=new LookupList();
            
            var dataSource = RuleDataSourceFactory.GetKeyValues(sourceName);
            if (dataSource != null)
            {
                if (dataSource.Count > 0)
                {
                    foreach (var x in dataSource)
                    {
                        
                        list.Add(x.Key, x.Value);
                    }
                }
            }
            return list;
        }
        public static List<string> GetValues(string sourceName)
        {
            return RuleDataSourceFactory.GetValues(sourceName);
        }

    }
}
