// Stand-in for SQL Server Management Objects' data types and scripting (Microsoft.SqlServer.Management.Smo): the
// CREATE statements of schemas, users and tables, written to a file or returned.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum SqlDataType
    {
        None, BigInt, Binary, Bit, Char, Date, DateTime, DateTime2, DateTimeOffset, Decimal, Float, Geography, Geometry,
        HierarchyId, Image, Int, Money, NChar, NText, Numeric, NVarChar, NVarCharMax, Real, SmallDateTime, SmallInt,
        SmallMoney, SysName, Text, Time, Timestamp, TinyInt, UniqueIdentifier, UserDefinedDataType, UserDefinedType,
        VarBinary, VarBinaryMax, VarChar, VarCharMax, Variant, Xml
    }

    public class DataType
    {
        public DataType(SqlDataType sqlDataType)
        {
            this.SqlDataType = sqlDataType;
            this.Name = sqlDataType == SqlDataType.Variant ? "sql_variant" : sqlDataType.ToString().Replace("Max", string.Empty).ToLowerInvariant();
        }

        public static DataType UniqueIdentifier
        {
            get { return new DataType(SqlDataType.UniqueIdentifier); }
        }

        public SqlDataType SqlDataType { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>The type of a catalog type name (e.g. nvarchar); a name of no built-in type is a user-defined one.</summary>
        internal static DataType FromName(string name)
        {
            SqlDataType type;
            if (string.Equals(name, "sql_variant", StringComparison.OrdinalIgnoreCase))
            {
                type = SqlDataType.Variant;
            }
            else if (!Enum.TryParse(name, true, out type) || name.EndsWith("max", StringComparison.OrdinalIgnoreCase))
            {
                type = SqlDataType.UserDefinedDataType;
            }

            return new DataType(type) { Name = name.ToLowerInvariant() };
        }
    }

    /// <summary>
    /// This stub's Scripter reads only FileName, ToFileOnly, Encoding, NoCommandTerminator and
    /// SchemaQualify; the other options are stored and ignored, whereas SMO acts on them, for
    /// example ScriptDrops and IncludeIfNotExists.
    /// </summary>
    public class ScriptingOptions
    {
        public string FileName { get; set; }
        public bool ToFileOnly { get; set; }
        public Encoding Encoding { get; set; }
        public bool LoginSid { get; set; }
        /// <summary>
        /// A plain bool that is false unless set, where SMO defaults it to true, so unset table
        /// names come out without schema.
        /// </summary>
        public bool SchemaQualify { get; set; }
        public bool NoCommandTerminator { get; set; }
        public bool ScriptSchema { get; set; }
        public bool DriAll { get; set; }
        public bool DriAllConstraints { get; set; }
        public bool DriChecks { get; set; }
        public bool DriForeignKeys { get; set; }
        public bool DriIndexes { get; set; }
        public bool NoCollation { get; set; }
        public bool AnsiPadding { get; set; }
        public bool IncludeDatabaseContext { get; set; }
        public bool IncludeHeaders { get; set; }
        public bool IncludeIfNotExists { get; set; }
        public bool Indexes { get; set; }
        public bool ScriptDrops { get; set; }
        public bool TimestampToBinary { get; set; }
        public bool ScriptDataCompression { get; set; }
        public bool DriWithNoCheck { get; set; }
        public bool AllowSystemObjects { get; set; }
        public bool ExtendedProperties { get; set; }
        public bool EnforceScriptingOptions { get; set; }
        public bool WithDependencies { get; set; }
    }

    /// <summary>Scripts the CREATE statements of schemas, users and tables (columns, types and nullability).</summary>
    public class Scripter
    {
        private readonly Server server;

        public Scripter(Server server)
        {
            this.server = server;
            this.Options = new ScriptingOptions();
        }

        public ScriptingOptions Options { get; set; }

        public StringCollection Script(Urn[] urns)
        {
            var script = new StringCollection();
            foreach (Urn urn in urns)
            {
                Database database = this.server.Databases[urn.GetAttribute("Name", "Database")];
                string name = urn.GetAttribute("Name");
                switch (urn.Type)
                {
                    case "Schema":
                        script.Add("CREATE SCHEMA " + Quote(name));
                        break;
                    case "User":
                        User user = database.Users[name];
                        script.Add("CREATE USER " + Quote(name) + (user != null && user.Login != null ? " FOR LOGIN " + Quote(user.Login) : " WITHOUT LOGIN"));
                        break;
                    case "Table":
                        script.Add(ScriptTable(database, urn.GetAttribute("Schema"), name));
                        break;
                    // Other object types throw here, though SMO scripts them.
                    default:
                        throw new NotSupportedException("Scripting of " + urn.Type + " objects");
                }
            }

            if (!string.IsNullOrEmpty(this.Options.FileName))
            {
                string terminator = this.Options.NoCommandTerminator ? Environment.NewLine : Environment.NewLine + "GO" + Environment.NewLine;
                File.WriteAllText(this.Options.FileName, string.Join(terminator, script.Cast<string>()) + terminator, this.Options.Encoding ?? Encoding.Unicode);
            }

            return this.Options.ToFileOnly ? new StringCollection() : script;
        }

        /// <summary>
        /// Scripts columns only, with type and NULL or NOT NULL; identity, defaults, collation,
        /// keys and constraints, which SMO writes, are left out.
        /// </summary>
        private string ScriptTable(Database database, string schema, string name)
        {
            var columns = database.Query(
                "SELECT COLUMN_NAME, DATA_TYPE, IS_NULLABLE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @name ORDER BY ORDINAL_POSITION",
                new SqlParameter("@schema", schema),
                new SqlParameter("@name", name));
            var lines = columns.Select(c => "\t" + Quote((string)c[0]) + " " + TypeText(((string)c[1]).ToLowerInvariant(), c[3], c[4], c[5]) + ("YES".Equals(c[2]) ? " NULL" : " NOT NULL"));
            return "CREATE TABLE " + (this.Options.SchemaQualify ? Quote(schema) + "." : string.Empty) + Quote(name) + " (" + Environment.NewLine + string.Join("," + Environment.NewLine, lines) + Environment.NewLine + ")";
        }

        /// <summary>
        /// Type names come out bare, as nvarchar(50) where SMO writes [nvarchar](50), and types
        /// such as datetime2 or time lose their precision.
        /// </summary>
        private static string TypeText(string type, object length, object precision, object scale)
        {
            switch (type)
            {
                case "char":
                case "varchar":
                case "nchar":
                case "nvarchar":
                case "binary":
                case "varbinary":
                    return type + "(" + (Convert.ToInt32(length) == -1 ? "max" : Convert.ToString(length)) + ")";
                case "decimal":
                case "numeric":
                    return type + "(" + precision + ", " + scale + ")";
                default:
                    return type;
            }
        }

        private static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
