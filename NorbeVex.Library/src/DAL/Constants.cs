/*
 * Holds string constants for the data layer: two provider names and a set of connection string
 * names, one for each data area.
 */
namespace NorbeVex.Library.DAL
{
    /// <summary>
    /// Provides commonly used constants to DAL.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// These equal the well-known ADO.NET invariant names of the SQL Server and MySQL
        /// providers, so their spelling must stay exact.
        /// </summary>
        public const string SqlProvider = "System.Data.SqlClient";
        public const string MySqlProvider = "MySql.Data.MySqlClient";
        /// <summary>
        /// As const values they are copied into calling assemblies at compile time, so changing one
        /// needs every user rebuilt.
        /// </summary>
        public const string ApplicationConnectionString = "ApplicationConnectionString";
        public const string NorbeVexConnectionString = "NorbeVexConnectionString";
        public const string TrackingConnectionString = "TrackingConnectionString";
        public const string MeteringConnectionString = "MeteringConnectionString";
        public const string UserConnectionString = "UserConnectionString";
        public const string WorkFlowConnectionString = "WorkFlowConnectionString";
        public const string ProductAnalyticsConnectionString = "ProductAnalyticsConnectionString";
        public const string UserEntityPermissionConnectionString = "UserEntityPermissionConnectionString";
        public const string EventAuditConnectionString = "EventAuditConnectionString";
        public const string BillingConnectionString = "BillingConnectionString";
    }
}
