/*
 * Holds the application-setting key names the analytics job looks up, not the setting values
 * themselves.
 */
namespace NorbeVex.DbAnalytics.Model
{
    public class DbAnalyticsConstant
    {
        public static string ConnectionStringName = "DatabaseAnalyticsConnectionString";
        public static string DirectoryName = "DirectoryName";
        public static string DbAnalyticsFrequencyCount = "DbAnalyticsFrequencyCount";
        public static string DatabaseTrackingFlushDays = "DatabaseTrackingFlushDays";
    }
}
