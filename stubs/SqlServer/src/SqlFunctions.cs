// Stand-in for SQL Server: the T-SQL built-in functions SQLite lacks (GETDATE, NEWID, LEN,
// CHARINDEX, DATEADD, DATEDIFF, DATEPART, YEAR/MONTH/DAY, LEFT/RIGHT, ...), registered as SQLite
// functions. Dates travel as 'yyyy-MM-dd HH:mm:ss.fff' text.
using System;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServer
{
    internal static class SqlFunctions
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static void Register()
        {
            foreach (var type in typeof(SqlFunctions).GetNestedTypes(System.Reflection.BindingFlags.NonPublic).Where(t => t.IsSubclassOf(typeof(SqliteFunction))))
            {
                SqliteFunction.RegisterFunction(type);
            }
        }

        private static string Format(DateTime value)
        {
            return value.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        private static DateTime Date(object value)
        {
            if (value is DateTime) return (DateTime)value;
            if (value is long || value is double) return new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        private static string Part(object part)
        {
            switch (Convert.ToString(part, CultureInfo.InvariantCulture).ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                // A datepart not listed here counts as day, whereas SQL Server rejects an unknown
                // datepart with an error.
                default: return "day";
            }
        }

        private static bool Null(object[] args)
        {
            return args.Any(a => a == null || a is DBNull);
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class GetDate : SqliteFunction
        {
            /// <summary>
            /// Returns text in DateFormat, to the millisecond; SQL Server returns a datetime value,
            /// and SYSDATETIME and SYSUTCDATETIME return a finer datetime2.
            /// </summary>
            public override object Invoke(object[] args) { return Format(DateTime.Now); }
        }

        [SqliteFunction(Name = "SYSDATETIME", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class SysDateTime : SqliteFunction
        {
            public override object Invoke(object[] args) { return Format(DateTime.Now); }
        }

        [SqliteFunction(Name = "GETUTCDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class GetUtcDate : SqliteFunction
        {
            public override object Invoke(object[] args) { return Format(DateTime.UtcNow); }
        }

        [SqliteFunction(Name = "SYSUTCDATETIME", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class SysUtcDateTime : SqliteFunction
        {
            public override object Invoke(object[] args) { return Format(DateTime.UtcNow); }
        }

        [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class NewId : SqliteFunction
        {
            public override object Invoke(object[] args) { return Guid.NewGuid().ToString(); }
        }

        /// <summary>
        /// NEWSEQUENTIALID(): each GUID greater than the one before, both as the stand-in sorts
        /// uniqueidentifier columns (their text) and in SQL Server's order (last six bytes first, then
        /// bytes 8-9, 6-7, 4-5, 0-3). A 64-bit sequence, never less than the clock's ticks, fills the
        /// first three groups of the text and, shifted, the last two groups.
        /// </summary>
        [SqliteFunction(Name = "NEWSEQUENTIALID", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class NewSequentialId : SqliteFunction
        {
            private static readonly object Gate = new object();
            private static long last;

            public override object Invoke(object[] args)
            {
                ulong n;
                lock (Gate) n = (ulong)(last = Math.Max(last + 1, DateTime.UtcNow.Ticks));
                return string.Format(CultureInfo.InvariantCulture, "{0:x8}-{1:x4}-{2:x4}-{3:x4}-{4:x12}", n >> 32, (n >> 16) & 0xFFFF, n & 0xFFFF, n & 0xFFFF, n >> 16);
            }
        }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Len : SqliteFunction
        {
            public override object Invoke(object[] args) { return Null(args) ? null : (object)(long)Convert.ToString(args[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length; }
        }

        [SqliteFunction(Name = "DATALENGTH", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class DataLength : SqliteFunction
        {
            /// <summary>
            /// All text counts two bytes per character, as nvarchar does in SQL Server; there,
            /// varchar text in a single-byte code page counts one byte per character.
            /// </summary>
            public override object Invoke(object[] args) { return Null(args) ? null : (object)(long)(args[0] is byte[] ? ((byte[])args[0]).Length : Convert.ToString(args[0], CultureInfo.InvariantCulture).Length * 2); }
        }

        [SqliteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (Null(args)) return null;
                string find = Convert.ToString(args[0], CultureInfo.InvariantCulture), text = Convert.ToString(args[1], CultureInfo.InvariantCulture);
                int start = args.Length > 2 ? Math.Max(0, Convert.ToInt32(args[2], CultureInfo.InvariantCulture) - 1) : 0;
                // The search ignores case whatever the collation; SQL Server follows the input's
                // collation, so under a case-sensitive one 'A' does not match 'a'.
                return start > text.Length ? 0L : (long)(text.IndexOf(find, start, StringComparison.OrdinalIgnoreCase) + 1);
            }
        }

        [SqliteFunction(Name = "NVX_LEFT", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class Left : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (Null(args)) return null;
                string text = Convert.ToString(args[0], CultureInfo.InvariantCulture);
                return text.Substring(0, Math.Max(0, Math.Min(text.Length, Convert.ToInt32(args[1], CultureInfo.InvariantCulture))));
            }
        }

        [SqliteFunction(Name = "NVX_RIGHT", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class Right : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (Null(args)) return null;
                string text = Convert.ToString(args[0], CultureInfo.InvariantCulture);
                int n = Math.Max(0, Math.Min(text.Length, Convert.ToInt32(args[1], CultureInfo.InvariantCulture)));
                return text.Substring(text.Length - n);
            }
        }

        [SqliteFunction(Name = "NVX_CEILING", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Ceiling : SqliteFunction
        {
            public override object Invoke(object[] args) { return Null(args) ? null : (object)Math.Ceiling(Convert.ToDouble(args[0], CultureInfo.InvariantCulture)); }
        }

        [SqliteFunction(Name = "NVX_FLOOR", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Floor : SqliteFunction
        {
            public override object Invoke(object[] args) { return Null(args) ? null : (object)Math.Floor(Convert.ToDouble(args[0], CultureInfo.InvariantCulture)); }
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (Null(args)) return null;
                double n = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                DateTime d = Date(args[2]);
                switch (Part(args[0]))
                {
                    case "year": return Format(d.AddYears((int)n));
                    case "quarter": return Format(d.AddMonths((int)n * 3));
                    case "month": return Format(d.AddMonths((int)n));
                    case "week": return Format(d.AddDays((int)n * 7));
                    case "hour": return Format(d.AddHours((int)n));
                    case "minute": return Format(d.AddMinutes((int)n));
                    case "second": return Format(d.AddSeconds((int)n));
                    case "millisecond": return Format(d.AddMilliseconds((int)n));
                    default: return Format(d.AddDays((int)n));
                }
            }
        }

        [SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (Null(args)) return null;
                DateTime a = Date(args[1]), b = Date(args[2]);
                switch (Part(args[0]))
                {
                    case "year": return (long)(b.Year - a.Year);
                    case "quarter": return (long)((b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3);
                    case "month": return (long)((b.Year - a.Year) * 12 + b.Month - a.Month);
                    case "week": return (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).Days / 7);
                    case "hour": return (long)(b.Date.AddHours(b.Hour) - a.Date.AddHours(a.Hour)).TotalHours;
                    case "minute": return (long)Math.Floor(b.Ticks / (double)TimeSpan.TicksPerMinute) - (long)Math.Floor(a.Ticks / (double)TimeSpan.TicksPerMinute);
                    // Differences come back as 64-bit numbers, so a count of seconds or
                    // milliseconds too large for int is returned, while SQL Server's DATEDIFF
                    // returns int and raises an overflow error.
                    case "second": return b.Ticks / TimeSpan.TicksPerSecond - a.Ticks / TimeSpan.TicksPerSecond;
                    case "millisecond": return b.Ticks / TimeSpan.TicksPerMillisecond - a.Ticks / TimeSpan.TicksPerMillisecond;
                    default: return (long)(b.Date - a.Date).Days;
                }
            }
        }

        [SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class DatePart : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (Null(args)) return null;
                DateTime d = Date(args[1]);
                switch (Part(args[0]))
                {
                    case "year": return (long)d.Year;
                    case "quarter": return (long)((d.Month - 1) / 3 + 1);
                    case "month": return (long)d.Month;
                    case "dayofyear": return (long)d.DayOfYear;
                    // Week and weekday both take Sunday as the first day; SQL Server takes it from
                    // SET DATEFIRST, which agrees only under its us_english default.
                    case "week": return (long)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                    case "weekday": return (long)d.DayOfWeek + 1;
                    case "hour": return (long)d.Hour;
                    case "minute": return (long)d.Minute;
                    case "second": return (long)d.Second;
                    case "millisecond": return (long)d.Millisecond;
                    default: return (long)d.Day;
                }
            }
        }

        [SqliteFunction(Name = "SERVERPROPERTY", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class ServerProperty : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                // Only the names listed answer, with fixed values; SQL Server reports its real
                // instance.
                switch (Convert.ToString(args[0], CultureInfo.InvariantCulture).ToLowerInvariant())
                {
                    case "engineedition": return 3L;
                    case "productversion": return "13.0.4250.0";
                    case "edition": return "Developer Edition (64-bit)";
                    case "servername": case "machinename": return "127.0.0.1";
                    default: return null;
                }
            }
        }

        [SqliteFunction(Name = "DB_ID", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class DbId : SqliteFunction
        {
            /// <summary>
            /// The argument is ignored, here and in DB_NAME; SQL Server looks up the given database
            /// and gives NULL for one it does not know.
            /// </summary>
            public override object Invoke(object[] args) { return 5L; }
        }

        [SqliteFunction(Name = "DB_NAME", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class DbName : SqliteFunction
        {
            public override object Invoke(object[] args) { return "NorbeVex"; }
        }

        [SqliteFunction(Name = "YEAR", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Year : SqliteFunction
        {
            public override object Invoke(object[] args) { return Null(args) ? null : (object)(long)Date(args[0]).Year; }
        }

        [SqliteFunction(Name = "MONTH", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Month : SqliteFunction
        {
            public override object Invoke(object[] args) { return Null(args) ? null : (object)(long)Date(args[0]).Month; }
        }

        [SqliteFunction(Name = "DAY", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Day : SqliteFunction
        {
            public override object Invoke(object[] args) { return Null(args) ? null : (object)(long)Date(args[0]).Day; }
        }
    }
}
