/*
 * Backs up SQL Server databases through SMO and ADO.NET. It opens server connections, lists user
 * tables, schemas and users, scripts objects to files, and exports table rows to one CSV, SQL or
 * XML file per table. In BackupDataToFile, SplitTables cuts the table list into chunks, and
 * CreateDataFile runs once per chunk on its own task with its own connection. CreateDataFile
 * chooses a writer per format, and every writer turns cells into text through GetFieldValue. The
 * finished files can be packed into one zip package with MergeFiles and removed with DeleteFiles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceContracts;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Sdk.Sfc;
using Microsoft.SqlServer.Management.Smo;

namespace NorbeVex.DataBackup.Services
{
    /// <summary>
    /// Every member is static and the class holds no fields, so the parallel tasks started by
    /// BackupDataToFile share nothing here beyond the arguments passed to them.
    /// </summary>
    internal static class DatabackupHelper
    {
        #region SQL Server Connection

        /// <summary>
        /// Wraps a new SqlConnection built from the string; nothing here checks or opens it.
        /// </summary>
        internal static ServerConnection GetConnection(string connectionString)
        {
            return new ServerConnection(new SqlConnection(connectionString));
        }

        /// <summary>
        /// SQL Server authentication: all three values are checked for being non-empty before the
        /// connection object is built.
        /// </summary>
        internal static ServerConnection GetConnection(string serverInstance, string userName, string password)
        {
            ValidateParam(serverInstance, userName, password);
            return new ServerConnection(serverInstance, userName, password);
        }

        /// <summary>
        /// Builds an SMO Server over the given connection.
        /// </summary>
        internal static Server ConnectToSqlServer(ServerConnection connection)
        {
            var server = new Server(connection);
            // Asking SMO to load all properties for these four types when their collections are
            // fetched lets later reads such as IsSystemObject and column DataType come from that
            // load rather than needing a query per object.
            server.SetDefaultInitFields(typeof(Table), true);
            server.SetDefaultInitFields(typeof(Column), true);
            server.SetDefaultInitFields(typeof(Schema), true);
            server.SetDefaultInitFields(typeof(User), true);
            return server;
        }

        internal static SqlConnectionStringBuilder GetConnectionInfo(string connectionString)
        {
            // Null and the empty string both throw here, before the builder tries to parse
            // anything.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            // Assigning ConnectionString parses the keywords, so a malformed string surfaces as an
            // exception from this call.
            return new SqlConnectionStringBuilder
                       {
                           ConnectionString = connectionString
                       };
        }

        /// <summary>
        /// Throws ArgumentNullException for the first null or empty argument, in the order
        /// instance, user name, password.
        /// </summary>
        private static void ValidateParam(string serverInstance, string userName, string passsword)
        {
            if (string.IsNullOrEmpty(serverInstance))
            {
                throw new ArgumentNullException("serverInstance");
            }

            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }

            if (string.IsNullOrEmpty(passsword))
            {
                throw new ArgumentNullException("passsword");
            }
        }

        /// <summary>
        /// Does nothing for a null server or a connection that is not open, so it can be called
        /// more than once.
        /// </summary>
        internal static void Disconnect(Server server)
        {
            if (server != null && server.ConnectionContext.IsOpen)
            {
                server.ConnectionContext.Disconnect();
            }
        }

        #endregion

        #region Create Scripts File

        /// <summary>
        /// Creates a Database in given server
        /// </summary>
        internal static Database CreateDatabase(Server server, string databaseName)
        {
            // If database Already exists then mod the name with datetime.
            if (server.Databases.Contains(databaseName))
            {
                // Recurses with the name plus "_" and the current tick count until the name is
                // free, so the Database returned may carry a different name than the one asked
                // for.
                return CreateDatabase(server, string.Format(CultureInfo.InvariantCulture, "{0}_{1}", databaseName, DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture)));
            }

            // now creating database
            var database = new Database(server, databaseName);
            database.Create();
            // Logs the name actually created, which may be the ticks-suffixed one.
            Logger.Trace("Database '{0}' created!", databaseName);
            return database;
        }

        internal static Database GetDatabase(Server server, string databaseName)
        {
            // Only builds the SMO object in memory; nothing here checks that the database exists
            // or creates it.
            return new Database(server, databaseName);
        }

        /// <summary>
        /// Creates a script file in given file path by scripting all objectes in the URN array
        /// </summary>
        internal static string CreateScriptFile(Server server, Urn[] urnArray, string filePath, ScriptingOptions options)
        {
            // ScriptingOptions is a reference type, so FileName and ToFileOnly are set on the
            // caller's own options object too.
            var scriptingOptions = options;
            scriptingOptions.FileName = filePath;
            scriptingOptions.ToFileOnly = true;
            var scripter = new Scripter(server)
                               {
                                   Options = scriptingOptions
                               };

            // With ToFileOnly set, the script goes only to FileName; the returned string is that
            // same path.
            scripter.Script(urnArray);
            return scriptingOptions.FileName;
        }

        /// <summary>
        /// Creates a script file for objects in given server.
        /// </summary>
        internal static string CreateScriptFile(Server server, Urn[] urnArray)
        {
            // Path.GetTempFileName creates an empty temporary file and returns its path, and the
            // Scripter then writes into it; ScripterOptions hands out a new options object on each
            // read, so calls do not share state.
            return CreateScriptFile(server, urnArray, Path.GetTempFileName(), ScripterOptions);
        }

        #endregion

        #region Get DatabaseObjects  

        /// <summary>
        /// Get Select Query
        /// </summary>
        internal static string GetSelectQuery(TableDetails table, string[] tenantIds)
        {
            var selectQuery = new StringBuilder("SELECT * FROM ");
            // Schema and table names are bracketed. For schema dbo and table Orders the text so
            // far is "SELECT * FROM  [dbo].[Orders] ".
            selectQuery.Append(string.Format(CultureInfo.InvariantCulture, " [{0}].[{1}] ", table.Schema, table.Name));
            var tenantIdColumnName = table.TenantIdColumnName;
            // Filtering will apply only if tenantId-Column and tenantid is given
            if (tenantIds != null && tenantIds.Length > 0 && !string.IsNullOrEmpty(tenantIdColumnName))
            {
                // Each tenant id has its single quotes doubled and null becomes an empty string,
                // then the ids are joined into a quoted IN list: ids a and b'c give " WHERE
                // TenantId IN ('a','b''c');". The column name is inserted as given, without
                // brackets.
                selectQuery.Append(
                    string.Format(CultureInfo.InvariantCulture, " WHERE {0} IN ('{1}');", tenantIdColumnName, string.Join("','", tenantIds.Select(id => (id ?? string.Empty).Replace("'", "''")))));
            }

            return selectQuery.ToString();
        }

        /// <summary>
        /// Get Tenant Id Column
        /// </summary>
        internal static string GetTenantIdColumn(TableViewTableTypeBase table)
        {
            // Names are tried in a fixed order, and the first match wins: TenantId, TenantID,
            // TenantCode, then the same three prefixed with the table name and an underscore.
            if (table.Columns.Contains("TenantId"))
            {
                return "TenantId";
            }

            if (table.Columns.Contains("TenantID"))
            {
                return "TenantID";
            }

            if (table.Columns.Contains("TenantCode"))
            {
                return "TenantCode";
            }

            if (table.Columns.Contains(table.Name + "_TenantId"))
            {
                return table.Name + "_TenantId";
            }

            if (table.Columns.Contains(table.Name + "_TenantID"))
            {
                return table.Name + "_TenantID";
            }

            if (table.Columns.Contains(table.Name + "_TenantCode"))
            {
                return table.Name + "_TenantCode";
            }

            // The empty string means no tenant column was found. GetTableObjects then drops the
            // table in tenant-specific mode, and GetSelectQuery then leaves the query unfiltered.
            return string.Empty;
        }

        /// <summary>
        /// Returns all the tables in an database.
        /// </summary>
        internal static Collection<TableDetails> GetTableObjects(Server server, string databaseName, BackupMode backupMode)
        {
            var database = server.Databases[databaseName];
            var tables = new Collection<TableDetails>();
            // System tables are always skipped. In TenantSpecific mode, tables without a
            // recognised tenant column are skipped as well; other modes keep them with an empty
            // TenantIdColumnName.
            foreach (Table table in database.Tables)
            {
                if (table.IsSystemObject)
                {
                    continue;
                }

                string tenantIdColomunName = GetTenantIdColumn(table);
                if (backupMode == BackupMode.TenantSpecific && string.IsNullOrEmpty(tenantIdColomunName))
                {
                    continue;
                }

                // Copies the SMO values into plain TableDetails objects, including the column
                // list, so exports work from this snapshot.
                tables.Add(new TableDetails
                               {
                                   Urn = table.Urn,
                                   Name = table.Name,
                                   Schema = table.Schema,
                                   Columns = GetColumnDetails(table),
                                   TenantIdColumnName = tenantIdColomunName
                               });
            }

            return tables;
        }

        /// <summary>
        /// Returns all columns for given table
        /// </summary>
        private static List<ColumnDetails> GetColumnDetails(TableViewBase table)
        {
            var columns = new List<ColumnDetails>();
            // Columns keep SMO's collection order. The CSV header, the value order of each SQL
            // INSERT and the XML elements all follow this list.
            foreach (Column item in table.Columns)
            {
                columns.Add(new ColumnDetails
                                {
                                    Name = item.Name,
                                    DataType = item.DataType
                                });
            }

            return columns;
        }

        /// <summary>
        /// Returns all schemas from a given database
        /// </summary>
        internal static Collection<Schema> GetSchemasObjects(Server server, string databaseName)
        {
            var schemas = new Collection<Schema>();
            // The Count check only skips the loop for an empty collection; the result is then an
            // empty collection, not null.
            if (server.Databases[databaseName].Schemas.Count > 0)
            {
                foreach (Schema schema in server.Databases[databaseName].Schemas)
                {
                    if (!schema.IsSystemObject)
                    {
                        schemas.Add(schema);
                    }
                }
            }

            return schemas;
        }

        /// <summary>
        /// Returns Login object in given database.
        /// </summary>
        internal static Collection<User> GetLogonObjects(Server server, string databaseName)
        {
            var users = new Collection<User>();
            if (server.Databases[databaseName].Users.Count > 0)
            {
                foreach (User user in server.Databases[databaseName].Users)
                {
                    // System users are excluded, as is dbo, compared without regard to case.
                    if (user.IsSystemObject || user.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    users.Add(user);
                }
            }

            return users;
        }
        #endregion

        #region Support Functions

        /// <summary>
        /// Sripting options
        /// </summary>
        internal static ScriptingOptions ScripterOptions
        {
            get
            {
                // A new instance on every read. These settings script schema-qualified objects
                // with login SIDs, extended properties and data compression, but leave out
                // constraints, indexes, collation, drops and dependencies, and write the file as
                // UTF-8.
                return new ScriptingOptions
                           {
                               LoginSid = true,
                               SchemaQualify = true,
                               NoCommandTerminator = false,
                               ScriptSchema = true,
                               DriAll = false,
                               DriAllConstraints = false,
                               DriChecks = false,
                               DriForeignKeys = false,
                               DriIndexes = false,
                               NoCollation = true,
                               AnsiPadding = false,
                               IncludeDatabaseContext = false,
                               IncludeHeaders = false,
                               IncludeIfNotExists = false,
                               Indexes = false,
                               ScriptDrops = false,
                               TimestampToBinary = false,
                               ScriptDataCompression = true,
                               DriWithNoCheck = true,
                               Encoding = Encoding.UTF8,
                               AllowSystemObjects = false,
                               ExtendedProperties = true,
                               EnforceScriptingOptions = true,
                               WithDependencies = false
                           };
            }
        }

        /// <summary>
        /// Returns a valid file name
        /// </summary>
        internal static string MakeValidFileName(string name)
        {
            // The invalid file-name characters are escaped so that they work inside a regex
            // character class.
            var invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            var invalidRegStr = string.Format(CultureInfo.InvariantCulture, @"[{0}]+", invalidChars);
            // A run of invalid characters becomes one underscore: "a<>b" gives "a_b" and "x/y:z"
            // gives "x_y_z".
            return Regex.Replace(name, invalidRegStr, "_");
        }
        #endregion

        #region Filter Operation (Export,Compress Etc)

        /// <summary>
        /// Export All data present in tables in SQL or XML format depending on the reaquest
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        internal static string[] CreateDataFile(string connectionString, string path, ExportDataFormat format, IEnumerable<TableDetails> tables, string[] tenantIds)
        {
            // A null table list returns null, while an empty list still opens the connection and
            // returns an empty array.
            if (tables == null)
            {
                return null;
            }

            var fileNames = new List<string>();
            using (var connection = new SqlConnection(connectionString))
            {
                // One connection serves every table in this call, one after another. Each reader
                // is disposed before the next command runs.
                connection.Open();

                // File Per Table
                foreach (TableDetails table in tables)
                {
                    // The file name is path\schema_table.FORMAT, using the enum name as the
                    // extension. For schema dbo, table Orders and format CSV it is
                    // path\dbo_Orders.CSV; an existing file is overwritten.
                    var filename = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}_{2}.{3}", path, MakeValidFileName(table.Schema), MakeValidFileName(table.Name), format.ToString());
                    using (var streamWriter = new StreamWriter(filename, false))
                    {
                        fileNames.Add(filename);
                        Logger.Trace("Backing up Table: {0} to {1}", table.Name, filename);
                        using (var cmd = new SqlCommand())
                        {
                            cmd.Connection = connection;
                            // The query text comes from GetSelectQuery, so tenant filtering
                            // applies only when the table has a tenant column and ids were given.
                            cmd.CommandText = GetSelectQuery(table, tenantIds);
                            Logger.Trace("Executing Query {0}", cmd.CommandText);
                            using (var reader = cmd.ExecuteReader())
                            {
                                int records = 0;
                                if (format == ExportDataFormat.XML)
                                {
                                    records = ExportXML(reader, table, streamWriter);
                                }
                                else
                                {
                                    // Every format other than XML goes through this path; it
                                    // writes rows only for CSV and SQL.
                                    records = ExportCSVorSQL(format, reader, table, streamWriter);
                                }

                                Logger.Trace("Records Written: {0}", records);
                            }
                        }
                    }
                }
            }

            return fileNames.ToArray();
        }

        /// <summary>
        /// Returns how many rows were read. A row still counts and ends with a line break when the
        /// format is neither CSV nor SQL, even though nothing else is written for it.
        /// </summary>
        private static int ExportCSVorSQL(ExportDataFormat format, SqlDataReader reader, TableDetails table, StreamWriter streamWriter)
        {
            int records = 0;

            // - In CSV we need to insert header line so add these lines.
            if (format == ExportDataFormat.CSV)
            {
                // The header line lists the column names separated by commas, with no quoting, and
                // is written even when the query returns no rows.
                for (var i = 0; i < table.Columns.Count; i++)
                {
                    streamWriter.Write(table.Columns[i].Name);
                    if (i < table.Columns.Count - 1)
                    {
                        streamWriter.Write(",");
                    }
                }

                streamWriter.WriteLine();
            }

            while (reader.Read())
            {
                if (format == ExportDataFormat.CSV)
                {
                    ExportCSVFromReader(streamWriter, table, reader, false);
                }
                else if (format == ExportDataFormat.SQL)
                {
                    // The statement has no column list, so its values follow the order of
                    // table.Columns. SchemaTableName is used as it is stored on TableDetails.
                    streamWriter.Write(string.Format(CultureInfo.InvariantCulture, "INSERT INTO {0} VALUES (", table.SchemaTableName));
                    // True asks for SQL literals: strings and dates in single quotes, NULL as the
                    // keyword, numbers bare. A row could read INSERT INTO X VALUES
                    // (1,'a''b',NULL);
                    ExportCSVFromReader(streamWriter, table, reader, true);
                    streamWriter.Write(");");
                }

                records++;
                streamWriter.WriteLine();
            }

            return records;
        }

        private static int ExportXML(SqlDataReader reader, TableDetails table, StreamWriter streamWriter)
        {
            var lines = 0;
            // The XML goes straight to the underlying stream. CloseOutput false leaves that stream
            // open, so the StreamWriter in CreateDataFile still owns and closes it.
            Stream stream = streamWriter.BaseStream;
            var xmlSetting = new XmlWriterSettings
                                 {
                                     ConformanceLevel = ConformanceLevel.Auto,
                                     Encoding = Encoding.UTF8,
                                     CloseOutput = false
                                 };
            using (XmlWriter writer = XmlWriter.Create(stream, xmlSetting))
            {
                writer.WriteStartDocument();
                // Element names are encoded so that column or table names with spaces or symbols
                // still form valid XML; a space becomes _x0020_.
                writer.WriteStartElement(XmlConvert.EncodeLocalName(table.Name));
                // Layout: a root element named after the table with a Schema attribute, one Row
                // element per record, and one child per column carrying its SqlDataType attribute.
                writer.WriteAttributeString("Schema", table.Schema);
                while (reader.Read())
                {
                    writer.WriteStartElement("Row");
                    foreach (ColumnDetails col in table.Columns)
                    {
                        writer.WriteStartElement(XmlConvert.EncodeLocalName(col.Name));
                        writer.WriteAttributeString("SqlDataType", col.DataType.SqlDataType.ToString());
                        // False means NULL is written as empty text, so in this format a NULL
                        // looks the same as an empty string.
                        writer.WriteValue(GetFieldValue(col, reader, false));
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    lines++;
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            return lines;
        }

        #region TPL Parallel Logic

        internal static Task<string[]>[] BackupDataToFile(string[] tenantIds, BackupSetting setting, string path, ExportDataFormat dataFormat, SqlConnectionStringBuilder connectionInfo, Collection<TableDetails> allTables)
        {
            // Each chunk from SplitTables becomes one long-running task, so the number of tasks
            // equals the number of chunks.
            var tables = SplitTables(allTables, setting);
            var tasks = new Task<string[]>[tables.Count];
            for (var i = 0; i < tables.Count; i++)
            {
                // The chunk is passed as the task state and cast back to TableDetails[]. Each task
                // opens its own connection inside CreateDataFile, so no connection is shared
                // between tasks.
                var backupTask = Task<string[]>.Factory.StartNew(x => CreateDataFile(connectionInfo.ConnectionString, path, dataFormat, x as TableDetails[], tenantIds), tables[i], TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
                tasks[i] = backupTask;
            }

            try
            {
                // Blocks until every task has ended, whether it succeeded or failed.
                Task.WaitAll(tasks);
            }
            catch (AggregateException exp)
            {
                // Each inner exception is logged and marked handled, so nothing is rethrown here.
                // Failed tasks come back in the array faulted, and reading their Result throws.
                exp.Handle(x =>
                {
                    Logger.Debug(x);
                    return true;
                });
            }

            return tasks;
        }
        #endregion

        private static void ExportCSVFromReader(StreamWriter streamWriter, TableDetails table, SqlDataReader reader, bool addStringQuotes)
        {
            // Values are written in table.Columns order and separated by commas, with no comma
            // after the last one.
            for (var i = 0; i < table.Columns.Count; i++)
            {
                // Invariant culture keeps number formatting fixed, so a decimal 1.5 is written as
                // "1.5" whatever the machine's locale.
                var value = Convert.ToString(GetFieldValue(table.Columns[i], reader, addStringQuotes), CultureInfo.InvariantCulture);
                // CSV only: a value holding a comma, a double quote, CR or LF is wrapped in double
                // quotes with inner quotes doubled, so say "hi" becomes "say ""hi""". SQL values
                // are already quoted by GetFieldValue.
                if (!addStringQuotes && value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                {
                    value = "\"" + value.Replace("\"", "\"\"") + "\"";
                }

                streamWriter.Write(value);
                if (i < table.Columns.Count - 1)
                {
                    streamWriter.Write(",");
                }
            }
        }

        private static object GetFieldValue(ColumnDetails col, SqlDataReader reader, bool addStringQuotes)
        {
            // Values are looked up by column name, not position, so the SELECT * column order does
            // not matter here.
            if (reader[col.Name] is DBNull)
            {
                if (addStringQuotes)
                {
                    // In SQL mode a NULL is emitted as the bare keyword; in CSV and XML it is an
                    // empty string.
                    return "NULL";
                }

                return string.Empty;
            }

            switch (col.DataType.SqlDataType)
            {
                // Numeric types are converted to CLR numbers and returned unquoted in every
                // format.
                case SqlDataType.BigInt:
                    return Convert.ToInt64(reader[col.Name], CultureInfo.InvariantCulture);
                case SqlDataType.Decimal:
                    return Convert.ToDecimal(reader[col.Name], CultureInfo.InvariantCulture);
                case SqlDataType.Float:
                    return Convert.ToDouble(reader[col.Name], CultureInfo.InvariantCulture);
                case SqlDataType.Bit:
                // Bit is converted to Int32, so it is exported as 1 or 0 rather than True or
                // False.
                case SqlDataType.Int:
                    return Convert.ToInt32(reader[col.Name], CultureInfo.InvariantCulture);
                case SqlDataType.Money:
                case SqlDataType.Numeric:
                case SqlDataType.SmallMoney:
                    return Convert.ToDecimal(reader[col.Name], CultureInfo.InvariantCulture);
                case SqlDataType.Real:
                    return Convert.ToSingle(reader[col.Name], CultureInfo.InvariantCulture);
                case SqlDataType.SmallInt:
                case SqlDataType.TinyInt:
                    return Convert.ToInt16(reader[col.Name], CultureInfo.InvariantCulture);
                case SqlDataType.Time:
                case SqlDataType.DateTimeOffset:
                    // Time and DateTimeOffset values are formatted from the reader's value as it
                    // is, quoted only in SQL mode.
                    if (addStringQuotes)
                    {
                        return string.Format(CultureInfo.InvariantCulture, "'{0}'", reader[col.Name]);
                    }

                    return string.Format(CultureInfo.InvariantCulture, "{0}", reader[col.Name]);
                case SqlDataType.DateTime:
                case SqlDataType.Date:
                case SqlDataType.DateTime2:
                    if (addStringQuotes)
                    {
                        // These date types go through Convert.ToDateTime and are formatted with
                        // the invariant culture, giving a month/day/year text, quoted only in SQL
                        // mode.
                        return string.Format(CultureInfo.InvariantCulture, "'{0}'", Convert.ToDateTime(reader[col.Name], CultureInfo.InvariantCulture));
                    }

                    return string.Format(CultureInfo.InvariantCulture, "{0}", Convert.ToDateTime(reader[col.Name], CultureInfo.InvariantCulture));

                case SqlDataType.Binary:
                case SqlDataType.Timestamp:
                case SqlDataType.Char:
                case SqlDataType.Image:
                case SqlDataType.NChar:
                case SqlDataType.NVarChar:
                case SqlDataType.NVarCharMax:
                case SqlDataType.SmallDateTime:
                case SqlDataType.Text:
                case SqlDataType.UniqueIdentifier:
                case SqlDataType.UserDefinedType:
                case SqlDataType.VarBinary:
                case SqlDataType.VarBinaryMax:
                case SqlDataType.VarChar:
                case SqlDataType.VarCharMax:
                case SqlDataType.Variant:
                case SqlDataType.Xml:
                case SqlDataType.SysName:
                default:
                    // Every type not listed above also lands here. The value is wrapped in single
                    // quotes for the SQL format, with embedded single quotes doubled.
                    if (addStringQuotes)
                    {
                        return string.Format(CultureInfo.InvariantCulture, "'{0}'", reader[col.Name].ToString().Replace("'", "''"));
                    }

                    return string.Format(CultureInfo.InvariantCulture, "{0}", reader[col.Name].ToString());
            }
        }
        #endregion

        #region Filter & File Operation (Merge)

        /// <summary>
        /// Merge a list of files into a single one
        /// </summary>
        internal static void MergeFiles(string destinationFile, string[] sourceFiles)
        {
            // Files are added one at a time, in the array's order, into the same zip package.
            foreach (var s in sourceFiles)
            {
                AddFileToZip(destinationFile, s);
            }
        }

        private static void AddFileToZip(string zipFilename, string fileToAdd)
        {
            // The package is opened and closed once per file; OpenOrCreate makes a new zip on the
            // first call and adds to it on later ones.
            using (var zip = Package.Open(zipFilename, FileMode.OpenOrCreate))
            {
                // The part name uses only the file name, so two sources with the same name in
                // different folders map to the same part.
                Uri destUri = PackUriHelper.CreatePartUri(new Uri(".\\" + Path.GetFileName(fileToAdd), UriKind.Relative));

                // An existing part with this name is deleted first, so the later file replaces the
                // earlier one.
                if (zip.PartExists(destUri))
                {
                    zip.DeletePart(destUri);
                }

                // Parts are created with an empty content type and normal compression.
                PackagePart part = zip.CreatePart(destUri, "", CompressionOption.Normal);

                using (var fileStream = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read))
                {
                    using (Stream dest = part.GetStream())
                    {
                        // The source file is streamed into the part, then both streams are
                        // disposed before the package closes and saves.
                        CopyStream(fileStream, dest);
                    }
                }
            }
        }

        private static void CopyStream(FileStream inputStream, Stream outputStream)
        {
            // The buffer is at most 4096 bytes and shrinks for smaller files. A zero-length file
            // gives a zero-length buffer, Read returns 0 at once and the part stays empty.
            long bufferSize = inputStream.Length < 4096L ? inputStream.Length : 4096L;
            var buffer = new byte[bufferSize];
            var bytesRead = 0L;
            long bytesWritten = 0L;
            // The loop runs until Read returns 0, writing exactly the count that each Read
            // returned.
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, (int)bytesRead);
                bytesWritten += bufferSize;
            }
        }

        internal static IList<TableDetails[]> SplitTables(Collection<TableDetails> tables, BackupSetting setting)
        {
            var splitTables = new List<TableDetails[]>();
            Logger.Trace("Splitting Tables {0}", tables.Count);

            // Integer division gives the base chunk size. For 10 tables and 3 threads it is 3,
            // giving chunks of 3, 3 and 3 before the remainder is added.
            var chunkSize = tables.Count / setting.MaxTableParallelThread;
            if (chunkSize > 0)
            {
                for (var i = 0; i < setting.MaxTableParallelThread; i++)
                {
                    splitTables.Add(tables.Skip(i * chunkSize).Take(chunkSize).ToArray());
                }

                // The remainder, 10 - 9 = 1 in that example, is added to the last chunk, so the
                // sizes become 3, 3 and 4.
                var chunkTotal = chunkSize * setting.MaxTableParallelThread;
                var remainingChunkSize = tables.Count - chunkTotal;
                if (remainingChunkSize > 0)
                {
                    List<TableDetails> existingChunk = splitTables.Last().ToList();
                    existingChunk.AddRange(tables.Skip(chunkTotal).Take(remainingChunkSize).ToArray());
                    splitTables[setting.MaxTableParallelThread - 1] = existingChunk.ToArray();
                }
            }
            else
            {
                // With fewer tables than threads the chunk size is 0, and all tables go into one
                // chunk handled by a single task.
                splitTables.Add(tables.ToArray());
            }

            return splitTables;
        }

        #endregion

        #region Files Operation

        internal static void DeleteFiles(IEnumerable<string> files)
        {
            // Paths that no longer exist are skipped, so a file list can be deleted again without
            // error from missing files.
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        #endregion
    }
}
