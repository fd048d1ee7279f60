/*
 * Helpers the DALs share: the Add methods bind parameters through the Database's provider factory,
 * the To extension methods read one column of an IDataRecord by name, and GetDBType maps a CLR
 * type to a DbType. A database null reads as a fixed default such as 0, false, DateTime.MinValue
 * or Guid.Empty, so a stored zero and a stored null look alike unless a nullable variant is used.
 * Every conversion uses Convert with the invariant culture, and a value the target type cannot
 * hold throws.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Transactions;

namespace NorbeVex.Library.DataAccessLayer
{
    /// <summary>
    /// Binds command parameters and reads typed values from data readers, turning database nulls
    /// into the defaults the DALs expect.
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// Adds a parameter with the value as given.
        /// </summary>
        public static void AddParameter(string parameterName, object value, Database database, DbCommand command)
        {
            // The parameter comes from the database's own provider factory, so its type matches
            // the command's provider; a C# null is stored as is here, and only the Nullable
            // variants turn it into DBNull.
            DbParameter parameter = database.DbProviderFactory.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Adds a parameter whose null value is sent as a database null.
        /// </summary>
        public static void AddNullableParameter(string parameterName, object value, Database database, DbCommand command)
        {
            // Only null becomes DBNull.Value; 0 or an empty string is passed on unchanged.
            AddParameter(parameterName, value ?? DBNull.Value, database, command);
        }

        /// <summary>
        /// Adds a string parameter whose null value, and when <paramref name="emptyAsNull"/> is set
        /// its empty value, is sent as a database null.
        /// </summary>
        public static void AddNullableStringParameter(string parameterName, string value, Database database, DbCommand command, bool emptyAsNull = false)
        {
            // Worked cases: null gives DBNull; "" gives DBNull only when emptyAsNull is true; "a"
            // is always sent as "a".
            object parameterValue = value == null || (emptyAsNull && value.Length == 0) ? (object)DBNull.Value : value;
            AddParameter(parameterName, parameterValue, database, command);
        }

        /// <summary>
        /// Runs the action outside any ambient transaction.
        /// </summary>
        public static void SuppressTransaction(Action action)
        {
            // Suppress sets Transaction.Current to null inside the scope, so Database calls in the
            // action open their own connections instead of the ambient transaction's shared one,
            // and that transaction's rollback does not undo them.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Suppress))
            {
                action();
                scope.Complete();
            }
        }

        public static string ToNullableString(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            // A decimal 1.5 reads as "1.5" whatever the thread culture.
            return value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static bool ToBool(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            // DBNull short-circuits to false; otherwise a bit or a numeric 1 gives true and 0
            // gives false.
            return value != DBNull.Value && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static short ToShort(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            // A value outside -32768..32767, such as 40000, makes Convert.ToInt16 throw
            // OverflowException.
            return value == DBNull.Value ? (short)0 : Convert.ToInt16(value, CultureInfo.InvariantCulture);
        }

        public static int ToInt(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            // A database null and a stored 0 both return 0; ToNullableInt keeps them apart.
            return value == DBNull.Value ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static int? ToNullableInt(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            return value == DBNull.Value ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static long ToLong(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            return value == DBNull.Value ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            return value == DBNull.Value ? 0d : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static DateTime ToDateTime(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            // A database null returns DateTime.MinValue; ToNullableDateTime returns null instead.
            return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        public static DateTime? ToNullableDateTime(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            return value == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        public static Guid ToGuid(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            if (value == DBNull.Value)
            {
                return Guid.Empty;
            }

            // A uniqueidentifier column arrives as a Guid and is unboxed; any other value is
            // parsed from its string form, and a non-GUID string throws FormatException.
            return value is Guid ? (Guid)value : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static object ToObject(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            // Only DBNull is mapped; any other value is returned as the reader gave it.
            return value == DBNull.Value ? null : value;
        }

        /// <summary>
        /// Reads an enum stored by name or by number; a database null gives the enum's default.
        /// </summary>
        public static T ToEnum<T>(this IDataRecord reader, string columnName) where T : struct
        {
            object value = reader[columnName];
            if (value == DBNull.Value)
            {
                return default(T);
            }

            // Parsing ignores case and accepts numbers: "active" matches Active, and a stored 2
            // gives value 2 even when no member has it; an unknown name throws ArgumentException.
            return (T)Enum.Parse(typeof(T), Convert.ToString(value, CultureInfo.InvariantCulture), true);
        }

        /// <summary>
        /// Gets the DbType of a CLR type, as a schema table reports it.
        /// </summary>
        public static DbType GetDBType(Type type)
        {
            Guard.Null("type", type);
            // An enum reports its underlying type's code, so an int-based enum maps to Int32,
            // while int? reports Object and falls through to DbType.Object.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return DbType.Boolean;
                case TypeCode.Byte: return DbType.Byte;
                case TypeCode.SByte: return DbType.SByte;
                case TypeCode.Int16: return DbType.Int16;
                case TypeCode.Int32: return DbType.Int32;
                case TypeCode.Int64: return DbType.Int64;
                case TypeCode.UInt16: return DbType.UInt16;
                case TypeCode.UInt32: return DbType.UInt32;
                case TypeCode.UInt64: return DbType.UInt64;
                case TypeCode.Single: return DbType.Single;
                case TypeCode.Double: return DbType.Double;
                case TypeCode.Decimal: return DbType.Decimal;
                case TypeCode.DateTime: return DbType.DateTime;
                case TypeCode.String: return DbType.String;
                case TypeCode.Char: return DbType.StringFixedLength;
            }

            // These types have TypeCode.Object, so they are matched by identity after the switch.
            if (type == typeof(Guid)) return DbType.Guid;
            if (type == typeof(byte[])) return DbType.Binary;
            if (type == typeof(DateTimeOffset)) return DbType.DateTimeOffset;
            if (type == typeof(TimeSpan)) return DbType.Time;
            return DbType.Object;
        }
    }
}
