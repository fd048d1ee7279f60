/*
 * Checks DbHelper's conversions in both directions without reaching a database. Row builds a
 * one-row DataTable reader, so the typed readers can be run on database nulls and on stored values
 * of other types. A Database on the SqlClient factory is used only to create a command and its
 * parameters. The file also checks that SuppressTransaction runs its action outside the ambient
 * transaction, and that CLR types map to DbType values.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Transactions;
using NorbeVex.Library.DataAccessLayer;
using Xunit;

namespace NorbeVex.Tests.Library
{
    /// <summary>How the DALs bind parameters and read rows: database nulls in and out.</summary>
    public class DbHelperTests
    {
        /// <summary>
        /// Column i takes the i-th name and the type of the i-th value, with object for DBNull so
        /// the column can hold it. At most seven values fit, one per name.
        /// </summary>
        private static IDataReader Row(params object[] values)
        {
            var table = new DataTable();
            string[] names = { "Text", "Flag", "Number", "When", "Id", "Level", "Amount" };
            for (int i = 0; i < values.Length; i++)
            {
                table.Columns.Add(names[i], values[i] == DBNull.Value ? typeof(object) : values[i].GetType());
            }

            table.Rows.Add(values);
            var reader = table.CreateDataReader();
            // The reader is returned already on its single row, so callers can read columns at
            // once.
            reader.Read();
            return reader;
        }

        [Fact]
        public void DatabaseNullsReadAsTheDefaultsTheDalsExpect()
        {
            // With every column null, each typed reader must fall back to its default: null for
            // the nullable and object reads, and false, 0, DateTime.MinValue, Guid.Empty, the
            // enum's zero value or 0.0 for the others.
            var reader = Row(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);

            Assert.Null(DbHelper.ToNullableString(reader, "Text"));
            Assert.False(DbHelper.ToBool(reader, "Flag"));
            Assert.Equal(0, DbHelper.ToInt(reader, "Number"));
            Assert.Null(DbHelper.ToNullableInt(reader, "Number"));
            Assert.Equal(DateTime.MinValue, DbHelper.ToDateTime(reader, "When"));
            Assert.Null(DbHelper.ToNullableDateTime(reader, "When"));
            Assert.Equal(Guid.Empty, DbHelper.ToGuid(reader, "Id"));
            Assert.Equal(default(TraceLevel), DbHelper.ToEnum<TraceLevel>(reader, "Level"));
            Assert.Null(DbHelper.ToObject(reader, "Amount"));
            Assert.Equal(0d, DbHelper.ToDouble(reader, "Amount"));
        }

        [Fact]
        public void StoredValuesAreConvertedToTheirTypes()
        {
            var id = Guid.NewGuid();
            var when = new DateTime(2020, 5, 17, 8, 30, 0);
            // Several values are stored in a type other than the one read: Flag is the int 1 and
            // reads as true, Number is the string "42", Id is a string, Level is the lowercase
            // "warning" and reads as TraceLevel.Warning, and Amount is the decimal 2.5.
            var reader = Row("abc", 1, "42", when, id.ToString(), "warning", 2.5m);

            Assert.Equal("abc", DbHelper.ToNullableString(reader, "Text"));
            Assert.True(DbHelper.ToBool(reader, "Flag"));
            Assert.Equal(42, DbHelper.ToInt(reader, "Number"));
            Assert.Equal(42L, DbHelper.ToLong(reader, "Number"));
            Assert.Equal(when, DbHelper.ToDateTime(reader, "When"));
            Assert.Equal(id, DbHelper.ToGuid(reader, "Id"));
            Assert.Equal(TraceLevel.Warning, DbHelper.ToEnum<TraceLevel>(reader, "Level"));
            Assert.Equal(2.5d, DbHelper.ToDouble(reader, "Amount"));
        }

        [Fact]
        public void NullableParametersAreSentAsDatabaseNull()
        {
            // The connection string is never opened by this test. Only the factory is used.
            var database = new Database("Data Source=unused", System.Data.SqlClient.SqlClientFactory.Instance);
            DbCommand command = database.DbProviderFactory.CreateCommand();

            // AddParameter passes null through unchanged, while the nullable variants turn null
            // into DBNull. For strings, the last flag decides whether an empty string also becomes
            // DBNull (true) or stays empty (false).
            DbHelper.AddParameter("@plain", null, database, command);
            DbHelper.AddNullableParameter("@nullable", null, database, command);
            DbHelper.AddNullableStringParameter("@emptyAsNull", string.Empty, database, command, true);
            DbHelper.AddNullableStringParameter("@emptyKept", string.Empty, database, command, false);
            DbHelper.AddNullableStringParameter("@nullString", null, database, command, false);

            Assert.Null(command.Parameters["@plain"].Value);
            Assert.Equal(DBNull.Value, command.Parameters["@nullable"].Value);
            Assert.Equal(DBNull.Value, command.Parameters["@emptyAsNull"].Value);
            Assert.Equal(string.Empty, command.Parameters["@emptyKept"].Value);
            Assert.Equal(DBNull.Value, command.Parameters["@nullString"].Value);
        }

        [Fact]
        public void SuppressTransactionRunsOutsideTheAmbientTransaction()
        {
            Transaction inside = null;
            using (new TransactionScope())
            {
                Assert.NotNull(Transaction.Current);
                // The lambda captures Transaction.Current as seen inside the suppressed call, and
                // it must be null even though the outer scope is still active.
                DbHelper.SuppressTransaction(() => inside = Transaction.Current);
            }

            Assert.Null(inside);
        }

        [Fact]
        public void SchemaTypesMapToDbTypes()
        {
            // Each CLR type maps to its matching DbType, with byte[] mapping to Binary.
            Assert.Equal(DbType.Int32, DbHelper.GetDBType(typeof(int)));
            Assert.Equal(DbType.String, DbHelper.GetDBType(typeof(string)));
            Assert.Equal(DbType.Guid, DbHelper.GetDBType(typeof(Guid)));
            Assert.Equal(DbType.Binary, DbHelper.GetDBType(typeof(byte[])));
            Assert.Equal(DbType.DateTime, DbHelper.GetDBType(typeof(DateTime)));
        }
    }
}
