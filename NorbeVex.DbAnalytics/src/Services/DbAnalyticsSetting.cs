/*
 * Holds run settings: a directory name, a frequency count, a process count and SQL connection
 * string builders keyed by string.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace NorbeVex.DbAnalytics.Services
{
    public class DbAnalyticsSetting
    {
        public string DirectoryName { get; set; }
        public int DbAnalyticsFrequencyCount { get; set; }
        public int ProcessCount { get; set; }
        public Dictionary<string, SqlConnectionStringBuilder> ConnectionStringList { get; set; }
    }
}
