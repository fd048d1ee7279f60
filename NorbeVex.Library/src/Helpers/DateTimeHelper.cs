using System;
using System.Configuration;
using System.Globalization;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.Library.Helpers
{
    /// <summary>
    /// The date format the application is configured with, in its .NET, jQuery and SQL Server
    /// forms, and the database's clock.
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// Gets the configured date format ("DateFormat"), else the current culture's short date.
        /// </summary>
        public static string GetDateFormat()
        {
            string format = ConfigurationManager.AppSettings[AppSettingKeyConstants.DateTimeFormat];
            return string.IsNullOrEmpty(format) ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern : format;
        }

        /// <summary>
        /// Gets the configured jQuery date format, else the configured date format written for jQuery.
        /// </summary>
        public static string JQueryDateFormat()
        {
            string format = ConfigurationManager.AppSettings[AppSettingKeyConstants.JQueryDateFormat];
            return string.IsNullOrEmpty(format) ? JQueryDateFormat(GetDateFormat()) : format;
        }

        /// <summary>
        /// Writes a .NET date format for the jQuery date picker: "dd/MM/yyyy" gives "dd/mm/yy".
        /// </summary>
        public static string JQueryDateFormat(string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return format;
            }

            return format.Replace("MMMM", "\u0001").Replace("MMM", "\u0002").Replace("MM", "mm").Replace("M", "m")
                .Replace("\u0001", "MM").Replace("\u0002", "M")
                .Replace("dddd", "DD").Replace("ddd", "D")
                .Replace("yyyy", "\u0003").Replace("yy", "y").Replace("\u0003", "yy");
        }

        /// <summary>
        /// Gets the SQL Server CONVERT style of the configured date format.
        /// </summary>
        public static int GetSQLDateTimeFormat()
        {
            switch (GetDateFormat())
            {
                case "dd/MM/yyyy": return 103;
                case "dd.MM.yyyy": return 104;
                case "dd-MM-yyyy": return 105;
                case "yyyy/MM/dd": return 111;
                case "yyyy-MM-dd": return 23;
                case "MM-dd-yyyy": return 110;
                default: return 101;
            }
        }

        /// <summary>
        /// Gets the current date and time of the NorbeVex database server.
        /// </summary>
        public static DateTime GetDatabaseDateTime()
        {
            Database database = CelloDbFactory.CreateDataBase(DbMetaData.GetNorbeVexConnectionString());
            var command = database.DbProviderFactory.CreateCommand();
            command.CommandText = "SELECT GETDATE()";
            return Convert.ToDateTime(database.ExecuteScalar(command), CultureInfo.InvariantCulture);
        }
    }
}
